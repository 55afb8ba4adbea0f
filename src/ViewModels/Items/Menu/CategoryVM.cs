/*
 * Models a menu category that expands to show its subitems, where expanding one category collapses
 * the others. Expanding broadcasts a private message on the default MvvmLight messenger, which
 * every registered category receives: the sender marks itself as last expanded and the rest
 * collapse. A user expansion also selects the first enabled subitem and runs its command, while
 * SetSelectedItemAndExpand expands without that and then selects a chosen item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using iBardWpfClient.Views.Helpers;
using Themes.ViewModels.Menu;

namespace iBardWpfClient.ViewModels.Items.Menu
{
    public class CategoryVM : MenuItemBase, ICategoryVM
    {
        public CategoryVM()
        {
            Messenger.Default.Register<CategoryExpandingMessage>(this, Collapse);
        }

        #region Commands

        public ICommand ExpandCommand
        {
            get
            {
                return new RelayCommand(() => IsExpanded = !IsExpanded);
            }
        }

        #endregion

        #region IsExpanded

        /// <summary>
        /// True while this category sent the latest expansion message; while set, expanding again
        /// neither reselects, reruns the command nor rebroadcasts. Only Collapse() or another
        /// category's expansion clears it.
        /// </summary>
        private bool _isLastExpanded;
        private bool _isExpanded;
        public bool IsExpanded
        {
            set
            {
                SetIsExpanded(value, true);
            }
            get
            {
                return _isExpanded;
            }
        }

        private void SetIsExpanded(bool value, bool selectAndExecute)
        {
            // Selection and command run before the broadcast and before IsExpanded changes, so the
            // first enabled subitem's command has already executed when other categories collapse.
            if (value && !_isLastExpanded)
            {
                if (selectAndExecute)
                {
                    SelectFirstSubcategory();
                    ExecuteSelectedItemCommand();
                }
                Messenger.Default.Send(new CategoryExpandingMessage(this));
            }
            _isExpanded = value;
            OnPropertyChanged("IsExpanded");
        }

        private void Collapse(CategoryExpandingMessage msg)
        {
            // Every category, the sender too, receives the message; only the sender keeps the
            // last-expanded mark, and the others collapse through the IsExpanded setter, which
            // sends nothing for false.
            _isLastExpanded = (msg.Sender == this);
            if (msg.Sender != this)
            {
                IsExpanded = false;
            }
        }

        #endregion

        #region MenuItems

        public ObservableCollection<MenuSubitemVM> MenuItems { get; set; }

        #endregion

        #region SelectedItem

        private MenuSubitemVM _selectedItem;
        public MenuSubitemVM SelectedItem
        {
            set
            {
                // The index to return to: 0 with no earlier selection, -1 if the earlier item is
                // no longer in MenuItems.
                int currentItem = _selectedItem != null ? MenuItems.IndexOf(_selectedItem) : 0;
                _selectedItem = value;

                // Items that open no workspace do not stay selected: the index is reset later on
                // the dispatcher, after this binding update finishes. Null clears the selection.
                if (_selectedItem != null && !_selectedItem.OpenWorkspace)
                {
                    ThreadPool.QueueUserWorkItem(param =>
                    {
                        DispatcherExt.Invoke(() => SelectedIndex = currentItem);
                    });

                }
                OnPropertyChanged("SelectedItem");
            }
            get { return _selectedItem; }
        }

        #endregion

        #region SelectedIndex

        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        #endregion

        #region MenuImage

        public Geometry MenuImage { get; set; }

        #endregion



        /// <summary>
        /// Collapses without a message and clears the last-expanded mark, so the next expansion
        /// selects the first subitem and broadcasts again; it raises a change only if the category
        /// was expanded.
        /// </summary>
        public void Collapse()
        {
            if (_isExpanded)
            {
                _isExpanded = false;
                _isLastExpanded = false;
                OnPropertyChanged("IsExpanded");
            }
        }

        private class CategoryExpandingMessage
        {
            public CategoryVM Sender { get; private set; }
            public CategoryExpandingMessage(CategoryVM sender)
            {
                Sender = sender;
            }
        }

        internal void SetSelectedItemAndExpand(MenuSubitemVM selectedItem)
        {
            // Expands without auto-selecting or running a command, then selects the given item,
            // which may trigger the index reset in the SelectedItem setter.
            SetIsExpanded(true, false);
            SelectedItem = selectedItem;
        }

        private void ExecuteSelectedItemCommand()
        {
            if (SelectedItem != null && SelectedItem.Command != null)
            {
                SelectedItem.Command.Execute(null);
            }
        }

        private void SelectFirstSubcategory()
        {
            // If no item is enabled, SelectedItem is set to null and no command runs.
            IEnumerable<MenuSubitemVM> enabledItems = MenuItems.Where(item => item.IsEnabled);
            MenuSubitemVM firstEnabledItem = enabledItems.FirstOrDefault();
            SelectedItem = firstEnabledItem;
        }
    }
}
