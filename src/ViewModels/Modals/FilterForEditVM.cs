/*
 * Edit dialog model for one filter. It clones the FilterVM's data and binds every field to that
 * clone, so closing without a save leaves the list item unchanged. A save first stores an existing
 * filter through FiltersService, then raises Saved for the owning item, then hands a fresh clone
 * of the edits back to the FilterVM. SaveAndCloseCommand sets DialogResult to true and closes only
 * after a successful save.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.DataElements;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Helpers;
using Unity;

namespace iBardWpfClient.ViewModels.Modals
{
    public class FilterForEditVM : WindowViewModel
    {
        #region Fields

        private ICommand _saveChangesCommand;
        private ICommand _saveAndCloseCommand;
        private ICommand _cancelCommand;

        /// <summary>
        /// _filterVm is the item being edited, and _filterData is the private clone that all bound
        /// properties read and write.
        /// </summary>
        private FilterVM _filterVm;
        private FilterData _filterData;

        private EventHandler<EventArgs> _saved;

        #endregion Fields

        #region Methods -> public

        public FilterForEditVM()
        {
        }

        public FilterForEditVM(FilterVM filterVm)
            : this()
        {
            this.FilterVM = filterVm;
        }

        #endregion Methods -> public

        #region Methods -> MVVM

        #region Properties

        public ICommand SaveChangesCommand
        {
            get
            {
                return LazyInit(ref _saveChangesCommand, () => new RelayCommand(() => SaveChanges()));
            }
        }

        public ICommand SaveAndCloseCommand
        {
            get
            {
                return LazyInit(ref _saveAndCloseCommand, () => new RelayCommand(() =>
                {
                    // A failed save keeps the dialog open and leaves DialogResult as it was.
                    if (!SaveChanges())
                        return;
                    this.DialogResult = true;
                    Close();
                }));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                // Closes without saving and without setting DialogResult.
                return LazyInit(ref _cancelCommand, () => new RelayCommand(Close));
            }
        }

        public event EventHandler<EventArgs> Saved
        {
            add
            {
                _saved += value;
            }
            remove
            {
                _saved -= value;
            }
        }

        #endregion Properties
        public bool IsNew
        {
            get
            {
                return FilterData.IsNew;
            }
        }

        public bool IsDefaultProfile
        {
            get
            {
                return FilterData.IsDefaultProfile;
            }
        }

        public string UserFriendlyName
        {
            get { return FilterData.UserFriendlyName; }

            // Writing a name marks the profile as named, and no change notification is raised.
            set
            {
                FilterData.IsNamedProfile = true;
                FilterData.Name = value;
            }
        }

        public bool SystemFilesDeny
        {
            get { return FilterData.SystemFilesDeny; }
            set { FilterData.SystemFilesDeny = value; }
        }

        public bool HiddenFilesDeny
        {
            get { return FilterData.HiddenFilesDeny; }
            set { FilterData.HiddenFilesDeny = value; }
        }

        public bool IETempBackupDeny
        {
            get { return FilterData.IETempBackupDeny; }
            set { FilterData.IETempBackupDeny = value; }
        }

        public string Pattern
        {
            get { return FilterData.ExtensionFilter; }
            set { FilterData.ExtensionFilter = value; }
        }

        public string SQLServerPattern
        {
            get { return FilterData.SQLServerExtensionFilter; }
            set { FilterData.SQLServerExtensionFilter = value; }
        }

        public FilterType FilterType
        {
            get
            {
                return FilterData.FilterType;
            }
            set
            {
                FilterData.FilterType = value;
                // Only FilterType and SQLServerFilterType notify on write. The other fields rely
                // on the notifications from OnOpen.
                this.RaisePropertyChanged(() => FilterType);
            }
        }

        public FilterType SQLServerFilterType
        {
            get
            {
                return FilterData.SQLServerFilterType;
            }
            set
            {
                FilterData.SQLServerFilterType = value;
                this.RaisePropertyChanged(() => SQLServerFilterType);
            }
        }

        public FilterData FilterData
        {
            get
            {
                return _filterData;
            }
            set
            {
                // Creates an item when none exists, so assigning data alone also works. The item
                // keeps the original object while edits go to the clone.
                if (_filterVm == null)
                    _filterVm = new FilterVM();

                _filterVm.filterData = value;
                _filterData = (FilterData)value.Clone();
            }
        }

        public FilterVM FilterVM
        {
            get { return _filterVm; }
            set
            {
                _filterVm = value;
                // The item's filterData must already be set. The clone keeps edits away from the
                // item until a save.
                _filterData = (FilterData)_filterVm.filterData.Clone();
            }
        }

        #region  Methods -> MVVM -> actions

        /// <summary>
        /// By the time this runs, FiltersVM.OpenFilterWindow has already set the item, so every
        /// bound field is re-read from the clone.
        /// </summary>
        protected override void OnOpen()
        {
            RaisePropertyChanged(() => UserFriendlyName);
            RaisePropertyChanged(() => IsDefaultProfile);
            RaisePropertyChanged(() => SystemFilesDeny);
            RaisePropertyChanged(() => HiddenFilesDeny);
            RaisePropertyChanged(() => IETempBackupDeny);
            RaisePropertyChanged(() => Pattern);
            RaisePropertyChanged(() => SQLServerPattern);
            RaisePropertyChanged(() => FilterType);
            RaisePropertyChanged(() => SQLServerFilterType);
            RaisePropertyChanged(() => IsNew);
        }

        private void OnSaved()
        {
            // With no subscribers there is nothing to raise.
            if (_saved != null)
            {
                _saved(this, new EventArgs());
            }
        }

        private void UpdateFilter()
        {
            // The default profile keeps its name. For other profiles, writing Name through the
            // item raises its UserFriendlyName notification, and the next step then replaces the
            // whole data object with a clone of the edits.
            if (!IsDefaultProfile)
            {
                this._filterVm.IsNamedProfile = true;
                this._filterVm.Name = _filterData.Name;
            }

            // A copy is handed over, so edits made after a save without closing stay in the dialog.
            this._filterVm.filterData = (FilterData)_filterData.Clone();
        }        

        private bool SaveChanges()
        {
            try
            {
                // New filters are not stored here. FiltersVM adds them through FiltersService.Add,
                // either after Saved or after the dialog returns.
                if (!IsNew)
                {
                    FiltersService filtersService = ModelContainer.Resolve<FiltersService>();
                    filtersService.SaveChanges(this.FilterData);
                }
                // Saved runs before UpdateFilter, so its handlers receive the edited copy while
                // the item still holds its earlier data.
                OnSaved();
                UpdateFilter();
                return true;
            }
            catch (ConstraintsNotSatisfiedException e)
            {
                // A constraint failure shows the error and returns false, which skips both Saved
                // and the copy back to the item.
                Helpers.MessageBoxHelper.ShowError(e);
                return false;
            }
        }

        #endregion  Methods -> MVVM -> actions

        #endregion Methods -> MVVM
    }
}
