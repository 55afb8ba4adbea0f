using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using iBardWpfClient.ViewModels.General;
using Themes.ViewModels.Tree;
using Utils;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// Node of a local folder tree: a synchronization root and its content. The children (folders
    /// first, then files) are read the first time SubNodes is asked for; the files through the
    /// node's connection.
    /// </summary>
    public class SynchRootTreeNodeVM : BaseViewModel, ITreeNode, IDisposable
    {
        private readonly ObservableCollection<ITreeNode> _subNodes = new ObservableCollection<ITreeNode>();
        private readonly string _name;
        private bool? _isDirectory;
        private bool _isSelected;
        private bool _isExpanded;

        public SynchRootTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection)
            : this(parent, context, path, connection, null)
        {
        }

        /// <param name="name">The shown name; null shows the last element of the path.</param>
        protected SynchRootTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection, string name)
        {
            ParentNode = parent;
            Context = context;
            Path = path;
            Connection = connection;
            _name = name;
        }

        protected TreeContext Context { get; private set; }

        protected ISourceConnection Connection { get; private set; }

        /// <summary>
        /// Null for a node that stands above the drives.
        /// </summary>
        public IBardLocalPath Path { get; private set; }

        public SynchRootTreeNodeVM ParentNode { get; private set; }

        public NodeState State { get; protected set; }

        public string Name
        {
            get { return _name ?? (Path == null ? string.Empty : Path.GetFileName() ?? Path.FullPath); }
        }

        public bool IsDirectory
        {
            get
            {
                if (_isDirectory == null)
                    _isDirectory = Path == null || Connection.GetStatus(Path) == LocalElementStatus.Folder;
                return _isDirectory.Value;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected, ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }

        public ObservableCollection<ITreeNode> SubNodes
        {
            get
            {
                if (State == NodeState.NeedsChildren)
                {
                    State = NodeState.ChildrenLoaded;
                    foreach (ITreeNode node in ReadSubNodes())
                        _subNodes.Add(node);
                }
                return _subNodes;
            }
        }

        #region ITreeNode

        public long DatabaseId
        {
            get { return 0; }
        }

        public ITreeNode Parent
        {
            get { return ParentNode; }
        }

        public ITreeNode Root
        {
            get { return ParentNode == null ? this : ParentNode.Root; }
        }

        public long Size
        {
            get { return IsDirectory ? 0 : new FileInfo(Path.FullPath).Length; }
        }

        /// <summary>
        /// A local node has no remote path.
        /// </summary>
        public IBardVisualRemotePath RemotePath
        {
            get { return null; }
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void Refresh()
        {
            DisposeSubNodes();
            _subNodes.Clear();
            State = NodeState.NeedsChildren;
            RaisePropertyChanged(() => SubNodes);
        }

        #endregion

        public void Dispose()
        {
            DisposeSubNodes();
            OnDispose();
            // A connection handed down from the parent is the parent's to close.
            if (ParentNode == null || ParentNode.Connection != Connection)
                Connection.Dispose();
        }

        protected virtual void OnDispose()
        {
        }

        protected virtual SynchRootTreeNodeVM CreateSubNode(IBardLocalPath path)
        {
            return new SynchRootTreeNodeVM(this, Context, path, Connection);
        }

        /// <summary>
        /// Replaces the children by the given nodes, as they are; no child is read any more.
        /// </summary>
        protected void SetSubNodes(IEnumerable<ITreeNode> nodes)
        {
            State = NodeState.ChildrenLoaded;
            _subNodes.Clear();
            foreach (ITreeNode node in nodes)
                _subNodes.Add(node);
        }

        private IEnumerable<ITreeNode> ReadSubNodes()
        {
            if (Path == null || !IsDirectory)
                return Enumerable.Empty<ITreeNode>();
            // A folder that cannot be read (no access, gone, not a drive folder) just shows fewer
            // children.
            var folders = Read(() => Directory.GetDirectories(Path.FullPath).Select(IBardLocalPath.Wrap));
            var files = Read(() => Connection.GetFiles(Path));
            return folders.Concat(files).Select(CreateSubNode).ToList();
        }

        private static IEnumerable<IBardLocalPath> Read(Func<IEnumerable<IBardLocalPath>> reader)
        {
            try
            {
                return reader().OrderBy(path => path.FullPath, StringComparer.OrdinalIgnoreCase).ToList();
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                return Enumerable.Empty<IBardLocalPath>();
            }
        }

        private void DisposeSubNodes()
        {
            foreach (IDisposable node in _subNodes.OfType<IDisposable>())
                node.Dispose();
        }
    }
}
