using System;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.ListView;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using WpfUtil.Collections.Items;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
    /// <summary>
    /// Common base of the rows of the task list: the task, its shown name and kind, its position
    /// in the list, and its selection. Expanding a row shows its options (Expand); a row collapsed
    /// by its list hides them (Collapse).
    /// </summary>
    public abstract class TaskBaseVM : BaseViewModel, IListItem, IHasItemIndex
    {
        private string _name;
        private string _type;
        private int _itemIndex;
        private bool _isSelected;
        private bool _isExpanded;

        protected TaskBaseVM(IBackupTask backupTask)
        {
            BackupTask = backupTask;
        }

        public event EventHandler<EventArgs> Expanded;

        public event EventHandler<EventArgs> SelectionChanged;

        /// <summary>
        /// Null for a row that stands for no task of its own (the list itself).
        /// </summary>
        public IBackupTask BackupTask { get; private set; }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        /// <summary>
        /// The kind of the task as shown (files, network share, database...).
        /// </summary>
        public string Type
        {
            get { return _type; }
            set { Set(() => Type, ref _type, value); }
        }

        public int ItemIndex
        {
            get { return _itemIndex; }
            set
            {
                Set(() => ItemIndex, ref _itemIndex, value);
                RaisePropertyChanged(() => UserFriendlyItemIndex);
            }
        }

        /// <summary>
        /// The one-based position in the list, for example "3".
        /// </summary>
        public virtual string UserFriendlyItemIndex
        {
            get { return (ItemIndex + 1).ToString(); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (Set(() => IsSelected, ref _isSelected, value))
                    OnSelectionChanged();
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (!Set(() => IsExpanded, ref _isExpanded, value))
                    return;
                if (value)
                    Expand();
                else
                    Collapse();
            }
        }

        /// <summary>
        /// Tells the list that this row has opened, so that it closes the others.
        /// </summary>
        protected void OnExpanded()
        {
            _isExpanded = true;
            RaisePropertyChanged(() => IsExpanded);
            Raise(Expanded);
        }

        protected void OnSelectionChanged()
        {
            Raise(SelectionChanged);
        }

        protected virtual void Expand()
        {
        }

        protected virtual void Collapse()
        {
        }

        private void Raise(EventHandler<EventArgs> handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
