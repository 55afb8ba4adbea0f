// Stand-in for the maker's Themes.ViewModels.Tree: the node contracts of the remote trees.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Themes.ViewModels.Tree
{
    /// <summary>
    /// A node of a file tree as the trees and lists show it.
    /// </summary>
    public interface ITreeNode
    {
        long DatabaseId { get; }

        bool IsDirectory { get; }

        string Name { get; }

        /// <summary>
        /// Null for a top-level node.
        /// </summary>
        ITreeNode Parent { get; }

        /// <summary>
        /// The top-level node above this one (the node itself at the top).
        /// </summary>
        ITreeNode Root { get; }

        long Size { get; }

        IBardCommon.Paths.IBardVisualRemotePath RemotePath { get; }

        ObservableCollection<ITreeNode> SubNodes { get; }

        /// <summary>
        /// Makes this node the selected one of its tree.
        /// </summary>
        void Select();

        /// <summary>
        /// Reloads the node's content.
        /// </summary>
        void Refresh();
    }

    /// <summary>
    /// A node shared between users: with whom it is shared, or who shared it.
    /// </summary>
    public interface ISharedTreeNode : ITreeNode
    {
        /// <summary>
        /// Null when the node is shared with nobody.
        /// </summary>
        SharedToInfo SharedTo { get; }

        SharingUserInfo SharedBy { get; }
    }

    public class SharedToInfo
    {
        public SharedToInfo()
        {
            SharedToInfos = new List<SharingUserInfo>();
        }

        public List<SharingUserInfo> SharedToInfos { get; private set; }
    }

    public class SharingUserInfo
    {
        public string Email { get; set; }

        public string SSOUserHash { get; set; }
    }
}
