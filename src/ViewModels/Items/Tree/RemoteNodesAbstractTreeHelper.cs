using System;
using System.Collections.Generic;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;
using Themes.ViewModels.Tree;
using WpfUtil.Helpers;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// The part of a tree path helper common to all trees; subclasses decide which children a node
    /// shows.
    /// </summary>
    public abstract class RemoteNodesAbstractTreeHelper : ITreeIBardTreePathHelper
    {
        private readonly IUserQueriesFacade _userQueriesFacade;
        private IBardVisualRemotePath _userRootPath;
        private ITreeNode _currentlyOpendNode;
        private ITreeNode _selectedNode;

        protected RemoteNodesAbstractTreeHelper(IUserQueriesFacade userQueriesFacade)
        {
            _userQueriesFacade = userQueriesFacade;
        }

        public abstract void GetViewChildren(IBardVisualRemotePath path, out List<IDirectory> directories, out List<IFile> files);

        public ITreeNode UserRoot { get; set; }

        public event EventHandler CurrentlyOpendNodeChanged;

        public event EventHandler SelectedNodeChanged;

        /// <summary>
        /// Setting null is ignored, so a path that is no longer found leaves the opened folder as
        /// it was.
        /// </summary>
        public ITreeNode CurrentlyOpendNode
        {
            get { return _currentlyOpendNode; }
            set
            {
                if (value == null)
                    return;
                _currentlyOpendNode = value;
                Raise(CurrentlyOpendNodeChanged);
            }
        }

        /// <summary>
        /// The selected path follows the selected node.
        /// </summary>
        public ITreeNode SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                if (value != null)
                    SelectedPath = value.RemotePath;
                Raise(SelectedNodeChanged);
            }
        }

        public IBardVisualRemotePath SelectedPath { get; set; }

        public IBardVisualRemotePath GetUserRootPath()
        {
            if (_userRootPath == null)
            {
                using (IFileSystemHandle handle = _userQueriesFacade.GetUserRootHandle())
                {
                    _userRootPath = handle.GetRemotePath();
                }
            }
            return _userRootPath;
        }

        public ITreeNode FindNode(IBardVisualRemotePath path)
        {
            ITreeNode node = UserRoot;
            // Each step goes down to the sub node that is the path or lies above it.
            while (node != null && node.RemotePath != path)
            {
                node = node.SubNodes.FirstOrDefault(sub => sub.RemotePath == path || sub.RemotePath.IsAncestorOf(path));
            }
            return node;
        }

        public ITreeNode FindNode(IList<string> names)
        {
            ITreeNode node = UserRoot;
            foreach (string name in names)
            {
                if (node == null)
                    break;
                node = node.SubNodes.FirstOrDefault(sub => sub.Name == name);
            }
            return node;
        }

        public bool HasWritePrivilage(IBardVisualRemotePath path)
        {
            using (IFileSystemHandle handle = _userQueriesFacade.ObtainFileSystemHandle(path))
            {
                return handle.GetElement().HasWritePrivilege;
            }
        }

        public bool IsSynchronized(IBardVisualRemotePath path)
        {
            return _userQueriesFacade.IsSynchronized(path);
        }

        public bool IsTwoWaySynchronizationRoot(IBardVisualRemotePath path)
        {
            return ModelContainer.Resolve<IServiceFacade>().SynchronizationDatabase.GetRootElements()
                .Any(root => root.TwoWaySync && root.TargetRemotePath == path);
        }

        /// <summary>
        /// Forgets the opened and selected nodes without raising the change events.
        /// </summary>
        public void OnClosed()
        {
            _currentlyOpendNode = null;
            _selectedNode = null;
        }

        /// <summary>
        /// The content of the folder, or null when the path is not a folder.
        /// </summary>
        protected IDirectory GetDirectoryContent(IBardVisualRemotePath path)
        {
            using (IFileSystemHandle handle = _userQueriesFacade.ObtainFileSystemHandle(path))
            {
                return handle.GetElement() is IDirectory ? handle.GetContents() : null;
            }
        }

        /// <summary>
        /// On the GUI thread, whichever thread set the node: the handlers update bound views.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                GUICommons.Invoke(() => handler(this, EventArgs.Empty));
        }
    }
}
