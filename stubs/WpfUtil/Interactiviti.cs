// Stand-in for the maker's WpfUtil.Interactiviti: a command with a settable CanExecute, and a collection view with multi-selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WpfUtil.Interactiviti
{
    /// <summary>
    /// Command over delegates. It can execute while CanExecuteProp is true (the default) and the
    /// optional predicate agrees. CanExecuteChanged is raised by RaiseCanExecuteChanged and when
    /// CanExecuteProp changes, never by the WPF CommandManager.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        private bool _canExecuteProp = true;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecuteProp
        {
            get { return _canExecuteProp; }
            set
            {
                if (_canExecuteProp == value)
                    return;
                _canExecuteProp = value;
                RaiseCanExecuteChanged();
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteProp && (_canExecute == null || _canExecute(ToParameter(parameter)));
        }

        public void Execute(object parameter)
        {
            _execute(ToParameter(parameter));
        }

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static T ToParameter(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    /// <summary>
    /// Lets MultiSelect keep a selector's selection and a MultiSelectCollectionView's SelectedItems equal.
    /// </summary>
    public interface IMultiSelectCollectionView
    {
        void AddControl(Selector selector);

        void RemoveControl(Selector selector);
    }

    /// <summary>
    /// List view whose SelectedItems follows the selection of every selector that shows it with
    /// MultiSelect.IsEnabled set.
    /// </summary>
    public class MultiSelectCollectionView<T> : ListCollectionView, IMultiSelectCollectionView
    {
        private readonly List<Selector> _controls = new List<Selector>();
        private bool _isUpdating;

        public MultiSelectCollectionView(IList list)
            : base(list)
        {
            SelectedItems = new ObservableCollection<T>();
        }

        public ObservableCollection<T> SelectedItems { get; private set; }

        void IMultiSelectCollectionView.AddControl(Selector selector)
        {
            _controls.Add(selector);
            ApplySelection(selector);
            selector.SelectionChanged += OnSelectionChanged;
        }

        void IMultiSelectCollectionView.RemoveControl(Selector selector)
        {
            if (_controls.Remove(selector))
                selector.SelectionChanged -= OnSelectionChanged;
        }

        private void ApplySelection(Selector selector)
        {
            _isUpdating = true;
            try
            {
                IList selected = SelectedItemsOf(selector);
                if (selected != null)
                {
                    selected.Clear();
                    foreach (T item in SelectedItems)
                        selected.Add(item);
                }
                else
                {
                    selector.SelectedItem = SelectedItems.Count > 0 ? (object)SelectedItems[0] : null;
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdating)
                return;
            _isUpdating = true;
            try
            {
                foreach (object item in e.RemovedItems)
                    if (item is T)
                        SelectedItems.Remove((T)item);
                foreach (object item in e.AddedItems)
                    if (item is T && !SelectedItems.Contains((T)item))
                        SelectedItems.Add((T)item);
                foreach (Selector control in _controls)
                    if (control != sender)
                        ApplySelection(control);
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private static IList SelectedItemsOf(Selector selector)
        {
            var listBox = selector as ListBox;
            if (listBox != null)
                return listBox.SelectedItems;
            var multiSelector = selector as MultiSelector;
            return multiSelector != null ? multiSelector.SelectedItems : null;
        }
    }

    /// <summary>
    /// Attached property for a selector whose ItemsSource is a MultiSelectCollectionView: with
    /// IsEnabled the view's SelectedItems follows the selector's selection.
    /// </summary>
    public static class MultiSelect
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(MultiSelect), new UIPropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(Selector target)
        {
            return (bool)target.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(Selector target, bool value)
        {
            target.SetValue(IsEnabledProperty, value);
        }

        private static readonly DependencyProperty AttachedViewProperty = DependencyProperty.RegisterAttached(
            "AttachedView", typeof(IMultiSelectCollectionView), typeof(MultiSelect));

        private static DependencyPropertyDescriptor ItemsSourceDescriptor
        {
            get { return DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(Selector)); }
        }

        private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var selector = sender as Selector;
            if (selector == null)
                return;
            if ((bool)e.NewValue)
            {
                ItemsSourceDescriptor.AddValueChanged(selector, OnItemsSourceChanged);
                Attach(selector);
            }
            else
            {
                ItemsSourceDescriptor.RemoveValueChanged(selector, OnItemsSourceChanged);
                Detach(selector);
            }
        }

        private static void OnItemsSourceChanged(object sender, EventArgs e)
        {
            Detach((Selector)sender);
            Attach((Selector)sender);
        }

        private static void Attach(Selector selector)
        {
            var view = selector.ItemsSource as IMultiSelectCollectionView;
            if (view == null)
                return;
            view.AddControl(selector);
            selector.SetValue(AttachedViewProperty, view);
        }

        private static void Detach(Selector selector)
        {
            var view = (IMultiSelectCollectionView)selector.GetValue(AttachedViewProperty);
            if (view == null)
                return;
            view.RemoveControl(selector);
            selector.ClearValue(AttachedViewProperty);
        }
    }
}
