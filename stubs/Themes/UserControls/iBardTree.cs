// Stand-in for the maker's Themes.UserControls.iBardTree: the remote folder tree, a WPF TreeView of ITreeNode.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Hardcodet.Wpf.GenericTreeView;
using Themes.ViewModels.Tree;

namespace Themes.UserControls
{
    /// <summary>
    /// Tree of ITreeNode. Unless ItemsSource is set, it shows the Roots of its data context; each
    /// node shows its Name and its SubNodes.
    /// </summary>
    public class iBardTree : TreeView
    {
        public iBardTree()
        {
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("SubNodes"), VisualTree = name };
            SetBinding(ItemsSourceProperty, new Binding("Roots"));
            ItemContainerGenerator.StatusChanged += OnGeneratorStatusChanged;
        }

        /// <summary>
        /// Raised each time the containers of the top-level nodes have been generated.
        /// </summary>
        public event EventHandler TreeRendered;

        /// <summary>
        /// Raised when the selected node changes, with the new and the previous node.
        /// </summary>
        public new event RoutedTreeItemEventHandler<ITreeNode> SelectedItemChanged;

        /// <summary>
        /// The container of the first top-level node, or null before it exists.
        /// </summary>
        public TreeViewItem RootNode
        {
            get { return Items.Count == 0 ? null : ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem; }
        }

        /// <summary>
        /// The selected node. Setting it selects the node's container when it exists.
        /// </summary>
        public new ITreeNode SelectedItem
        {
            get { return base.SelectedItem as ITreeNode; }
            set
            {
                TreeViewItem container = TryFindNode(value);
                if (container != null)
                    container.IsSelected = true;
            }
        }

        /// <summary>
        /// Expands or collapses the nodes of a path given from the deepest node up to the top, top
        /// first, so each node's container exists when it is reached. Callable from any thread.
        /// </summary>
        public void ExpandOrCollapse(bool expand, List<ITreeNode> nodes)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ItemsControl parent = this;
                for (int i = nodes.Count - 1; i >= 0 && parent != null; i--)
                {
                    var container = parent.ItemContainerGenerator.ContainerFromItem(nodes[i]) as TreeViewItem;
                    if (container == null)
                        return;
                    container.IsExpanded = expand;
                    container.UpdateLayout();
                    parent = container;
                }
            }));
        }

        /// <summary>
        /// The container of the node, found along the node's parents; null when it is not generated.
        /// </summary>
        public TreeViewItem TryFindNode(ITreeNode node)
        {
            var path = new List<ITreeNode>();
            for (ITreeNode current = node; current != null; current = current.Parent)
                path.Add(current);

            ItemsControl parent = this;
            TreeViewItem container = null;
            for (int i = path.Count - 1; i >= 0; i--)
            {
                container = parent.ItemContainerGenerator.ContainerFromItem(path[i]) as TreeViewItem;
                if (container == null)
                    return null;
                parent = container;
            }
            return container;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            RoutedTreeItemEventHandler<ITreeNode> handler = SelectedItemChanged;
            if (handler != null)
                handler(this, new RoutedTreeItemEventArgs<ITreeNode>(e.NewValue as ITreeNode, e.OldValue as ITreeNode));
        }

        private void OnGeneratorStatusChanged(object sender, EventArgs e)
        {
            EventHandler handler = TreeRendered;
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated && handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
