/*
 * Supplies the shared-with-me data view. Its root folder is a UserSharingWithNode, and each
 * sub-node of the opened folder is wrapped in a SharedWithMeRemoteNodeInfo. The sharer's avatar
 * and email are looked up only when the opened node has no parent, which is the top level.
 */
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Items.Tree;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
    /// <summary>
    /// ViewModel for drilling shared with me data
    /// </summary>
    public class ShareWithMeVM : DataInIBardBaseVM
    {
        /// <summary>
        /// Overriden from base to have specific root folder
        /// </summary>
        public override void SetRootFolder()
        {
            rootFolder = new UserSharingWithNode(NodesHelper);
        }

        /// <summary>
        /// Overriden from base to have specific remote nodes
        /// </summary>
        protected override IList GetCurrentNodeContent()
        {
            var node = NodesHelper.CurrentlyOpendNode;
            // With no currently opened node there is nothing to list, so null is returned instead
            // of an empty list.
            if (node == null)
                return null;

            // Cast is lazy, so if any sub-node does not implement ISharedTreeNode, the loop below
            // throws InvalidCastException.
            var sharedWithNodes = OpenedFolder.SubNodes.Cast<Themes.ViewModels.Tree.ISharedTreeNode>();

            bool isUserRoot = node.Parent == null;

            var remoteNodeWrappers = new List<RemoteNodeInfo>();
            foreach (var sharedByMeNode in sharedWithNodes)
            {
                // Below the top level, each wrapper gets a null avatar and an empty email, so no
                // sharer details are shown there.
                var sharedByAvartar = isUserRoot ? avatarsProvider.GetAvatar(sharedByMeNode.SharedBy.SSOUserHash, AvatarsProvider.TinyAvatarSize) : null;
                var sharedByEmail = isUserRoot ? sharedByMeNode.SharedBy.Email : string.Empty;
                remoteNodeWrappers.Add(new SharedWithMeRemoteNodeInfo(sharedByMeNode, sharedByAvartar, sharedByEmail));
            }
            return remoteNodeWrappers;
        }

        public override DataViewType ViewType => DataViewType.SharedWithMe;
    }
}
