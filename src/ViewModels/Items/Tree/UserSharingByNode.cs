using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// The user's root seen for sharing: each sub node tells the users it is shared with.
    /// </summary>
    public class UserSharingByNode : RemoteNode
    {
        public UserSharingByNode(ITreeIBardTreePathHelper helper)
            : base(helper, null, helper.GetUserRootPath(), true)
        {
            helper.UserRoot = this;
        }

        /// <summary>
        /// SharedTo stays null for an element shared with nobody. The users' logins are their
        /// e-mail addresses and name their avatars.
        /// </summary>
        protected override ITreeNode CreateSubNode(IBardVisualRemotePath path, IFileSystemElement element)
        {
            List<ISharingPrivileges> users = ModelContainer.Resolve<IServiceFacade>().UserActionsFacade.GetSharingInsideUsers(path);
            SharedToInfo sharedTo = null;
            if (users != null && users.Count > 0)
            {
                sharedTo = new SharedToInfo();
                foreach (ISharingPrivileges user in users)
                {
                    sharedTo.SharedToInfos.Add(new SharingUserInfo { Email = user.UserLogin, SSOUserHash = user.UserLogin });
                }
            }
            return new SharedRemoteNode(Helper, this, path, element, sharedTo, null);
        }
    }
}
