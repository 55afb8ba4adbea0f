using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.Items.Tree;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace iBardWpfClient.ViewModels.Workspaces.Data
{
    /// <summary>
    /// ViewModel for drilling shared by me data
    /// </summary>
    public class SharedByMeVM : DataInIBardBaseVM
    {
        /// <summary>
        /// Overriden from base to have specific root folder
        /// </summary>
        public override void SetRootFolder()
        {
            rootFolder = new UserSharingByNode(NodesHelper);
        }

        /// <summary>
        /// Overriden from base to have specific remote nodes
        /// </summary>
        protected override IList GetCurrentNodeContent()
        {
            // With no node open, the result is null rather than an empty list.
            var node = NodesHelper.CurrentlyOpendNode;
            if (node == null)
                return null;

            // Cast is lazy, so a sub-node that is not an ISharedTreeNode throws only when the loop
            // reaches it.
            var sharedByMeNodes = OpenedFolder.SubNodes.Cast<Themes.ViewModels.Tree.ISharedTreeNode>();

            // A node with no parent is the user's root, the only level that shows recipients.
            bool isUserRoot = node.Parent == null;

            var remoteNodeWrappers = new List<RemoteNodeInfo>();
            foreach (var sharedByMeNode in sharedByMeNodes)
            {
                // At the root only items shared with someone are listed; below it every sub-node
                // is.
                if (sharedByMeNode.SharedTo != null || !isUserRoot) // filter nodes only shared to any user
                {
                    // Keys are recipient emails, so a duplicate email makes ToDictionary throw;
                    // below the root avatars stay null.
                    var sharedToAvatars = isUserRoot ? sharedByMeNode.SharedTo.SharedToInfos.ToDictionary(sharedToInfo => sharedToInfo.Email, sharedToInfo => avatarsProvider.GetAvatar(sharedToInfo.SSOUserHash, AvatarsProvider.TinyAvatarSize)) : null;
                    remoteNodeWrappers.Add(new SharedByMeRemoteNodeInfo(sharedByMeNode, sharedToAvatars));
                }
            }
            return remoteNodeWrappers;
        }

        public override DataViewType ViewType => DataViewType.SharedByMe;
    }
}
