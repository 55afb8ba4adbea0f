using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// Reads the remote tree for its nodes and keeps which node is opened (the folder whose content
    /// is listed) and which is selected (the folder picked in a tree).
    /// </summary>
    public interface ITreeIBardTreePathHelper
    {
        /// <summary>
        /// The top node of the tree; a root node sets itself here when it is built.
        /// </summary>
        ITreeNode UserRoot { get; set; }

        ITreeNode CurrentlyOpendNode { get; set; }

        event EventHandler CurrentlyOpendNodeChanged;

        ITreeNode SelectedNode { get; set; }

        event EventHandler SelectedNodeChanged;

        IBardVisualRemotePath SelectedPath { get; set; }

        IBardVisualRemotePath GetUserRootPath();

        /// <summary>
        /// The node of the path, loading the nodes on the way; null when there is none.
        /// </summary>
        ITreeNode FindNode(IBardVisualRemotePath path);

        /// <summary>
        /// The node reached from UserRoot through sub nodes of the given names; null when there is
        /// none.
        /// </summary>
        ITreeNode FindNode(IList<string> names);

        /// <summary>
        /// The folders and files of the folder that its nodes show; null for a kind not shown.
        /// </summary>
        void GetViewChildren(IBardVisualRemotePath path, out List<IDirectory> directories, out List<IFile> files);

        bool HasWritePrivilage(IBardVisualRemotePath path);

        bool IsSynchronized(IBardVisualRemotePath path);

        bool IsTwoWaySynchronizationRoot(IBardVisualRemotePath path);

        /// <summary>
        /// Called when the view of the tree closes.
        /// </summary>
        void OnClosed();
    }
}
