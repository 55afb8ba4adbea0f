// Stand-in for Hardcodet.Wpf.GenericTreeView: the selection-change arguments and handler of its tree.
using System;

namespace Hardcodet.Wpf.GenericTreeView
{
    /// <summary>
    /// Selection change of a tree: the item selected now and the one selected before (either may
    /// be null). Derives from EventArgs, not RoutedEventArgs, so view models that take it load
    /// without WPF.
    /// </summary>
    public class RoutedTreeItemEventArgs<T> : EventArgs
    {
        public RoutedTreeItemEventArgs(T newItem, T oldItem)
        {
            NewItem = newItem;
            OldItem = oldItem;
        }

        public T NewItem { get; private set; }

        public T OldItem { get; private set; }
    }

    public delegate void RoutedTreeItemEventHandler<T>(object sender, RoutedTreeItemEventArgs<T> e);
}
