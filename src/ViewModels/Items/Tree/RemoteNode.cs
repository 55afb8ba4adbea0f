using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using Themes.ViewModels.Tree;
using WpfUtil.Helpers;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// A remote folder or file shown in a tree or list. The sub nodes of a folder are read through
    /// the helper when they are first asked for. Two nodes are equal when their paths are.
    /// </summary>
    public class RemoteNode : ObservableObject, ITreeNode
    {
        private ObservableCollection<ITreeNode> _subNodes;
        private List<IFileSystemElement> _elements = new List<IFileSystemElement>();
        private IBardVisualRemotePath _remotePath;
        private bool _isSynchronized;

        /// <summary>
        /// The element, when given, tells the node's id, size and backup state.
        /// </summary>
        public RemoteNode(ITreeIBardTreePathHelper helper, ITreeNode parent, IBardVisualRemotePath remotePath, bool isDirectory, IFileSystemElement element = null)
        {
            Helper = helper;
            Parent = parent;
            _remotePath = remotePath;
            IsDirectory = isDirectory;
            if (element != null)
            {
                DatabaseId = element.DatabaseId;
                var file = element as IFile;
                Size = file == null ? 0 : file.Size;
                _isSynchronized = element.IsSynchronized;
            }
        }

        protected ITreeIBardTreePathHelper Helper { get; private set; }

        public long DatabaseId { get; private set; }

        public bool IsDirectory { get; private set; }

        public virtual string Name
        {
            get { return RemotePath.GetFileName() ?? string.Empty; }
        }

        public ITreeNode Parent { get; private set; }

        public ITreeNode Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        public long Size { get; private set; }

        public IBardVisualRemotePath RemotePath
        {
            get { return _remotePath; }
        }

        /// <summary>
        /// False while the node's listing is being refreshed from the server.
        /// </summary>
        public bool IsPrepared { get; set; }

        public bool IsSynchronized
        {
            get { return _isSynchronized; }
            set { Set(() => IsSynchronized, ref _isSynchronized, value); }
        }

        public ObservableCollection<ITreeNode> SubNodes
        {
            get
            {
                if (_subNodes == null)
                {
                    _subNodes = new ObservableCollection<ITreeNode>(LoadSubNodes());
                }
                return _subNodes;
            }
        }

        /// <summary>
        /// The elements of the sub nodes as last read.
        /// </summary>
        public IEnumerable<IFileSystemElement> Elements
        {
            get
            {
                // Reading the sub nodes fills the elements.
                if (_subNodes == null)
                {
                    _subNodes = new ObservableCollection<ITreeNode>(LoadSubNodes());
                }
                return _elements;
            }
        }

        public void Select()
        {
            Helper.SelectedNode = this;
        }

        /// <summary>
        /// Reads the sub nodes again; the collection is changed on the GUI thread.
        /// </summary>
        public void Refresh()
        {
            List<ITreeNode> subNodes = LoadSubNodes();
            GUICommons.Invoke(() =>
            {
                if (_subNodes == null)
                {
                    _subNodes = new ObservableCollection<ITreeNode>();
                }
                _subNodes.Clear();
                foreach (ITreeNode node in subNodes)
                {
                    _subNodes.Add(node);
                }
            });
        }

        /// <summary>
        /// Takes the node out of its parent's sub nodes.
        /// </summary>
        public void Remove()
        {
            if (Parent != null)
                Parent.SubNodes.Remove(this);
        }

        /// <summary>
        /// Gives the node a new name in the same folder; its sub nodes are read again when next
        /// asked for.
        /// </summary>
        public void Rename(string newName)
        {
            _remotePath = _remotePath.GetParent().Combine(newName);
            _subNodes = null;
            RaisePropertyChanged(() => RemotePath);
            RaisePropertyChanged(() => Name);
        }

        /// <summary>
        /// Builds the node of one child; trees with their own kind of nodes override it.
        /// </summary>
        protected virtual ITreeNode CreateSubNode(IBardVisualRemotePath path, IFileSystemElement element)
        {
            return new RemoteNode(Helper, this, path, element is IDirectory, element);
        }

        /// <summary>
        /// The children shown under this node, folders first; a file has none.
        /// </summary>
        protected virtual List<ITreeNode> LoadSubNodes()
        {
            var elements = new List<IFileSystemElement>();
            if (IsDirectory)
            {
                List<IDirectory> directories;
                List<IFile> files;
                Helper.GetViewChildren(RemotePath, out directories, out files);
                if (directories != null)
                    elements.AddRange(directories);
                if (files != null)
                    elements.AddRange(files);
            }
            _elements = elements;
            return elements.Select(element => CreateSubNode(RemotePath.Combine(element.Name), element)).ToList();
        }

        /// <summary>
        /// Replaces the elements that Elements gives.
        /// </summary>
        protected void SetElements(List<IFileSystemElement> elements)
        {
            _elements = elements;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ITreeNode;
            return other != null && other.RemotePath == RemotePath;
        }

        public override int GetHashCode()
        {
            return RemotePath == null ? 0 : RemotePath.GetHashCode();
        }
    }
}
