/*
 * Wraps one FilterData record as a list item: it reads names and flags from the record, numbers
 * the item for display and counts the backup tasks that use its profile id. ForEditVersion builds
 * an edit dialog model over the item. It forwards that dialog's Saved event, with the edited copy,
 * to whatever handler SaveActionDelegate holds. FiltersVM sets that handler on the expanded item
 * and reads and replaces filterData directly.
 */
using System;
using System.Linq;
using IBardCoreStructure.DataElements;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.General;
using WpfUtil.Collections.Items;

namespace iBardWpfClient.ViewModels.Items
{
    public class FilterVM : WindowViewModel, IHasItemIndex
    {
        #region Delegates -> public

        public delegate void SaveEventActionDelegate(object sender, FilterData e);

        #endregion Delegates -> public

        #region Fields

        private int _itemIndex;

        #endregion Fields

        #region Fileds -> out MVVM

        /// <summary>
        /// FilterForEditVM and FiltersVM replace this object whole after saves, and every property
        /// here reads whichever object it currently holds.
        /// </summary>
        internal FilterData filterData;

        /// <summary>
        /// FiltersVM sets this only on the expanded item, and the Saved handler built in
        /// ForEditVersion calls it with the edited FilterData.
        /// </summary>
        public SaveEventActionDelegate SaveActionDelegate;

        #endregion Fileds -> out MVVM

        #region MVVM

        #region Constructors

        public FilterVM()
        {
        }

        public FilterVM(FilterData filterData)
        {
            this.filterData = filterData;
        }

        #endregion Constructors

        #region Properties
        public FilterForEditVM ForEditVersion
        {
            get
            {
                // A new edit model is built on each read and clones the current filterData, so
                // each binding edits its own copy.
                FilterForEditVM vm = new FilterForEditVM(this);
                vm.Saved += (sender, e) =>
                {
                    this.SaveActionDelegate(this, vm.FilterData);
                };
                return vm;
            }
            set // empty, just for view model binding.
            {
                
            }
        }

        public string UserFriendlyName
        {
            get { return filterData.UserFriendlyName; }

            // Bindings may only read the name. Renaming goes through Name, which also marks the
            // profile as named.
            set { throw new InvalidOperationException(); }
        }

        public string UserFriendlyItemIndex
        {
            get
            {
                // The zero-based index is shown one-based, so an ItemIndex of 0 gives "1.".
                return (ItemIndex + 1) + ".";
            }
        }

        public int ItemIndex
        {
            get
            {
                return _itemIndex;
            }
            set
            {
                Set(() => ItemIndex, ref _itemIndex, value);
                // UserFriendlyItemIndex is derived from ItemIndex, so its binding is notified as
                // well.
                RaisePropertyChanged(() => UserFriendlyItemIndex);
            }
        }

        public bool IsDefaultProfile
        {
            get
            {
                return filterData.IsDefaultProfile;
            }
        }

        public int BackupTasksCount
        {
            get
            {
                BackupTasksService serv = ModelContainer.Resolve<BackupTasksService>();
                var tasks = serv.FilesSynchronizationTasks;

                // Counts the tasks whose FilterID equals this profile id: tasks with ids 5, 5 and
                // 7 give 2 for profile 5. The service is resolved again on every read.
                int count = tasks.Count(task => task.FilterID == ProfileId);

                return count;
            }
        }
        #endregion Properties

        #endregion MVVM

        #region Properties -> exposed

        internal string Name
        {
            get
            {
                return filterData.Name;
            }

            set
            {
                // Setting a name also marks the profile as named, and the display name is
                // re-notified because it is read from the same data.
                filterData.Name = value;
                filterData.IsNamedProfile = true;
                RaisePropertyChanged(() => UserFriendlyName);
            }
        }

        internal bool IsNamedProfile
        {
            get
            {
                return filterData.IsNamedProfile;
            }
            set
            {
                filterData.IsNamedProfile = value;
            }
        }

        internal long ProfileId
        {
            get
            {
                return filterData.ProfileId;
            }
        }

        #endregion Properties -> exposed
    }
}
