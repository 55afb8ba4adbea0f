using System.Collections.Generic;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// What other users shared with this one. The top of the remote tree lists the users' root
    /// folders; in another user's root the user sees only what was shared with him, so those
    /// elements are the sub nodes here, each with its owner as SharedBy.
    /// </summary>
    public class UserSharingWithNode : RemoteNode
    {
        public UserSharingWithNode(ITreeIBardTreePathHelper helper)
            : base(helper, null, IBardVisualRemotePath.Wrap("/"), true)
        {
            helper.UserRoot = this;
        }

        protected override List<ITreeNode> LoadSubNodes()
        {
            var elements = new List<IFileSystemElement>();
            var subNodes = new List<ITreeNode>();
            IBardVisualRemotePath ownRoot = Helper.GetUserRootPath();

            List<IDirectory> roots;
            List<IFile> rootFiles;
            Helper.GetViewChildren(RemotePath, out roots, out rootFiles);
            foreach (IDirectory root in roots ?? new List<IDirectory>())
            {
                IBardVisualRemotePath rootPath = RemotePath.Combine(root.Name);
                if (rootPath == ownRoot)
                    continue;

                // The owner's login is the name of his root and his e-mail address.
                var owner = new SharingUserInfo { Email = root.Name, SSOUserHash = root.Name };
                List<IDirectory> directories;
                List<IFile> files;
                Helper.GetViewChildren(rootPath, out directories, out files);
                foreach (IFileSystemElement element in (directories ?? new List<IDirectory>()).Cast<IFileSystemElement>().Concat(files ?? new List<IFile>()))
                {
                    elements.Add(element);
                    subNodes.Add(new SharedRemoteNode(Helper, this, rootPath.Combine(element.Name), element, null, owner));
                }
            }

            SetElements(elements);
            return subNodes;
        }
    }
}
