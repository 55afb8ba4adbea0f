using System;
using System.Collections.ObjectModel;
using System.Linq;
using IBardCommon.Paths;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using iBardWpfClient.Models.Tree;
using iBardWpfClient.Views.Helpers;

namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// Node of the local tree in which folders and files are picked for a backup. The node is
    /// attached to the tree model from its creation until it is disposed, and shows the state of
    /// its path there: ticking it makes the path a green root, unticking removes that root. Roots
    /// that are already synchronized (black) and the content of a root cannot be changed here.
    /// </summary>
    public class BackupTreeNodeVM : SynchRootTreeNodeVM, IAttachableNode
    {
        private readonly ObservableCollection<SynchRootTreeNodeVM> _givenSubNodes;
        private NodeFill _fill;
        private NodeColor _color;
        private bool _isRoot;
        private bool _isContent;

        public BackupTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection)
            : this(parent, context, path, connection, null, null, null)
        {
        }

        public BackupTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection,
            Environment.SpecialFolder specialFolder)
            : this(parent, context, path, connection, specialFolder, null, null)
        {
        }

        public BackupTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection, string name)
            : this(parent, context, path, connection, null, null, name)
        {
        }

        /// <param name="subNodes">Children made by the caller (the drives under My Computer); null
        /// lets the node read its children from its path. RequestChangeState shows the ones added
        /// later.</param>
        public BackupTreeNodeVM(SynchRootTreeNodeVM parent, TreeContext context, IBardLocalPath path, ISourceConnection connection,
            Environment.SpecialFolder? specialFolder, ObservableCollection<SynchRootTreeNodeVM> subNodes, string name)
            : base(parent, context, path, connection, name)
        {
            SpecialFolder = specialFolder;
            _givenSubNodes = subNodes;
            if (_givenSubNodes != null)
                SetSubNodes(_givenSubNodes.ToArray());
            context.TreeModel.Attach(this);
        }

        /// <summary>
        /// The special folder (Desktop, Documents, My Computer) that the node stands for, if any.
        /// </summary>
        public Environment.SpecialFolder? SpecialFolder { get; private set; }

        /// <summary>
        /// Ticked for a selected path, unticked for none, undetermined when only part of the
        /// content is selected. Any change toggles the node's own selection.
        /// </summary>
        public bool? IsChecked
        {
            get { return _fill == NodeFill.Full ? true : _fill == NodeFill.Null ? (bool?)false : null; }
            set
            {
                if (Path != null && !_isContent)
                {
                    if (!_isRoot)
                        Context.TreeModel.AddRoot(Path.FullPath, NodeColor.Green);
                    else if (_color == NodeColor.Green)
                        Context.TreeModel.RemoveGreenRoot(Path.FullPath);
                }
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Shows again the children that the caller gave, with those added since; the node's
        /// state is read anew.
        /// </summary>
        public void RequestChangeState()
        {
            DispatcherExt.Invoke(() =>
            {
                // Copied first: the caller may still be adding drives from other threads.
                if (_givenSubNodes != null)
                    SetSubNodes(_givenSubNodes.ToArray());
                RaisePropertyChangeForEach();
            });
        }

        #region IAttachableNode

        NodeFill INodeState.State
        {
            get { return _fill; }
            set
            {
                _fill = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public NodeColor Color
        {
            get { return _color; }
            set { Set(() => Color, ref _color, value); }
        }

        public bool IsRoot
        {
            get { return _isRoot; }
            set { Set(() => IsRoot, ref _isRoot, value); }
        }

        public bool IsContent
        {
            get { return _isContent; }
            set { Set(() => IsContent, ref _isContent, value); }
        }

        #endregion

        protected override SynchRootTreeNodeVM CreateSubNode(IBardLocalPath path)
        {
            return new BackupTreeNodeVM(this, Context, path, Connection);
        }

        protected override void OnDispose()
        {
            Context.TreeModel.Detach(this);
        }
    }
}
