/*
 * Remote nodes of the sharing trees that carry with whom an element is shared and who shared it.
 * Each child built under such a node is again a SharedRemoteNode with the parent's SharedBy, so a
 * whole subtree keeps the sharing user.
 */
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// A node of the sharing trees; its sub nodes keep the user who shared it.
    /// </summary>
    public class SharedRemoteNode : RemoteNode, ISharedTreeNode
    {
        public SharedRemoteNode(ITreeIBardTreePathHelper helper, ITreeNode parent, IBardVisualRemotePath remotePath,
            IFileSystemElement element, SharedToInfo sharedTo, SharingUserInfo sharedBy)
            : base(helper, parent, remotePath, element is IDirectory, element)
        {
            SharedTo = sharedTo;
            SharedBy = sharedBy;
        }

        public SharedToInfo SharedTo { get; private set; }

        public SharingUserInfo SharedBy { get; private set; }

        protected override ITreeNode CreateSubNode(IBardVisualRemotePath path, IFileSystemElement element)
        {
            // SharedTo is null for children: only a node built by its caller says with whom it is
            // shared.
            return new SharedRemoteNode(Helper, this, path, element, null, SharedBy);
        }
    }
}
