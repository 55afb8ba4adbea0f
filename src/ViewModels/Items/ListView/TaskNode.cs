using System;          
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items.Tasks;


namespace iBardWpfClient.ViewModels.Items.ListView
{
    /// <summary>
    /// Node of the selectable tree item of the view model. The tasks structure is being produced based on the lists of the 
    /// TaskNode visited recurenetly. 
    /// </summary>
    public abstract class TaskNode: TaskLeaf, IListView
    {
        /// <summary>
        /// List of the task nodes.
        /// </summary>
        TaskBaseVMsList _items = new TaskBaseVMsList();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TaskNode class.
        /// </summary>
        /// <param name="backupTask">Backup task being handled do the new task leaf created.</param>
        protected TaskNode(IBackupTask backupTask)
            : base(backupTask)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TaskNode class.
        /// </summary>
        /// <param name="taskName">Name of a new task node.</param>
        protected TaskNode(string taskName)
            : base(taskName)
        {
        }

        
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the selected item in the collection of the possible items.
        /// </summary>
        public IListItem SelectedItem { get; set; }

        /// <summary>
        /// Gets or sets the list of the task nodes. 
        /// </summary>
        public TaskBaseVMsList Items
        {
            get
            {
                return _items;
            }
            set
            {
                // A null or empty list is replaced by a one-entry list holding null rather than
                // left empty; its handlers are not hooked.
                if (value == null || value.Count == 0)
                {
                    _items = new TaskBaseVMsList();
                    _items.AddInternal(null);
                }
                else
                {
                    _items = value;
                    // Each child is hooked so expanding one collapses its siblings and a selection
                    // change is passed up through this node.
                    foreach(IListItem item in _items)
                    {
                        item.Expanded += new EventHandler<EventArgs>(OnItemExpanded);
                        item.SelectionChanged += new EventHandler<EventArgs>(OnItemSelectionChanged);
                    }
                }
                this.RaisePropertyChanged(() => this.Items);
            }
        }
        #endregion Properties 
        #region Methods

        
        /// <summary>
        /// Deselects a current content of this task node.
        /// </summary>
        public virtual void DeselectContent()
        {
        }

        /// <summary>
        /// Called when the selection changed event is being performed on the item.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        void OnItemSelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// Called when the item is being expanded.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnItemExpanded(object sender, EventArgs e)
        {
            // The list is copied before the loop, so resetting the siblings cannot change the
            // sequence being iterated. The sender itself is skipped so it stays expanded.
            List<IListItem> list = _items.Cast<IListItem>().Where(item => item != sender).ToList();
            foreach (IListItem item in list)
            {
                item.IsExpanded = false;
                // Collapsed siblings are also deselected, so only the expanded branch can hold a
                // selection.
                item.IsSelected = false;
            }
        }

        #endregion Methods
    }
}
