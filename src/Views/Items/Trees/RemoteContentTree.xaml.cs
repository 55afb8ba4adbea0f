/*
 * Keeps the tree's selection in step with the view model. When the DataContext becomes a
 * RemoteTreeVM, the path from its selected node up to the root is collected. After the tree next
 * renders, that path is expanded on a background worker and the node is selected on the UI thread.
 * Each new path replaces the previous render handler. Selections made in the tree are pushed back
 * by calling Select on the node, until DisconnectSelectEvent detaches that handler.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.GenericTreeView;
using iBardWpfClient.ViewModels.Items;
using System.Collections.Generic;
using Themes.ViewModels.Tree;

namespace iBardWpfClient.Views.Items.Trees
{
    /// <summary>
    /// Interaction logic for RemoteContentTree.xaml
    /// </summary>
    public partial class RemoteContentTree : UserControl
    {
        bool _isLoaded;

        /// <summary>
        /// The render handler of the latest selection path; a new path replaces it.
        /// </summary>
        System.EventHandler _treeRendered;

        public RemoteContentTree()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            RemoteTreeVM vm = DataContext as RemoteTreeVM;
            if (vm == null) return;
            ITreeNode selectedNode = vm.TreePathHelper.SelectedNode;

            if (Tree.RootNode != null && Tree.RootNode.IsExpanded)
            {
                Tree.RootNode.IsExpanded = true;
            }
            // A fresh list for each call, captured by that call's render handler.
            List<ITreeNode> nodes = new List<ITreeNode>();
            // The first load sets up below, once.
            if (selectedNode != null && _isLoaded)
            {
                SetupSelectionMechanism(selectedNode, nodes);
            }
            // On first load, setup runs even with no selected node; the empty path then leads to
            // expanding the first root item.
            if (!_isLoaded)
            {
                SetupSelectionMechanism(selectedNode, nodes);
                _isLoaded = true;
            }
        }

        private void SetupSelectionMechanism(ITreeNode selectedNode, List<ITreeNode> toSelectedNodes)
        {
            // Walks up through Parent, so the list runs from the selected node to the root:
            // selecting C under B under root A gives [C, B, A].
            ITreeNode startNode = selectedNode;
            while (startNode != null)
            {
                toSelectedNodes.Add(startNode);
                startNode = startNode.Parent;
            }

            // Unhooking the previous handler first keeps a single render handler subscribed.
            Tree.TreeRendered -= _treeRendered;
            _treeRendered =
                delegate
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork +=
                        delegate
                        {
                            Tree.ExpandOrCollapse(true, toSelectedNodes);
                            Dispatcher.Invoke(new System.Action(() =>
                            {
                                // Zero or one node means nothing or only a root was selected, so
                                // the first root item's container is just expanded; longer paths
                                // select the original node.
                                if (toSelectedNodes.Count == 0 || toSelectedNodes.Count == 1)
                                {
                                    object item = Tree.Items[0];
                                    ITreeNode node = (ITreeNode)item;
                                    TreeViewItem value = Tree.TryFindNode(node);
                                    value.IsExpanded = true;
                                }
                                else
                                {
                                    Tree.SelectedItem = selectedNode;
                                }
                            }));

                        };

                    worker.RunWorkerAsync();
                };
            Tree.TreeRendered += _treeRendered;
        }

        private void remoteContentTree1_SelectedItemChanged(object sender, RoutedTreeItemEventArgs<ITreeNode> e)
        {
            ITreeNode newItem = e.NewItem;

            // A cleared selection falls back to the root of the previously selected node.
            if (newItem == null)
            {
                newItem = e.OldItem ?? e.NewItem;
                newItem = newItem.Root;
            }
            newItem.Select();
        }

        public void DisconnectSelectEvent()
        {
            Tree.SelectedItemChanged -= remoteContentTree1_SelectedItemChanged;
        }
    }
}
