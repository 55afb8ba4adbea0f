/*
 * Manages the filters tab. On open it loads every stored FilterData into a list of FilterVM items,
 * then handles selection, an inline expanded editor, adding, editing and removing. An unsaved new
 * filter is kept in _newFilter. The inline add lists it and drops it again when another filter is
 * selected, while the modal add lists it only after the dialog is confirmed and the filter stored.
 * Saves from the inline editor arrive through the SaveActionDelegate that ExpandedFilter attaches
 * to the expanded item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCoreStructure.DataElements;
using iBardWpfClient.Services;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using Unity;
using System.Windows.Input;
using iBardWpfClient.ViewModels.Modals;
using System.Windows;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Helpers;

namespace iBardWpfClient.ViewModels.Workspaces
{
	public class FiltersVM : TabViewModel
    {
        #region Fields

        private int _selectedFilterIndex;

        private ICommand _openEditFilterWindowCommand;
        private ICommand _editFilterCommand;

        private ICommand _removeFilterCommand;
        private ICommand _removeSingleFilterCommand;

        private ICommand _addFilterCommand;
        private ICommand _addCommand;

        /// <summary>
        /// Placeholder for a filter that is not stored yet. Either add command creates it, and it
        /// is cleared after a confirmed modal add or an inline save.
        /// </summary>
        private FilterVM _newFilter;

        private FilterVM _selectedFilter;
        private FilterVM _expandedFilter;
        private FilterVMsList _filtersList;

        private FiltersService _filtersService;
        private DialogPromptsProvider _dialogPromptsProvider;

        #endregion Fields

        #region MVVM

        #region Properties

        public FilterVMsList FiltersList
        {
            get { return _filtersList; }
        }

        public FilterVM SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value;
                // Choosing any other non-null filter while the placeholder is listed collapses the
                // placeholder if it is expanded and removes it from the list. _newFilter itself is
                // kept, so the next add reuses it.
                if (_selectedFilter != null && _selectedFilter != _newFilter && _filtersList.Contains(_newFilter))
                {
                    if(ExpandedFilter == _newFilter)
                        ExpandedFilter = null;

                    _filtersList.RemoveInternal(_newFilter);
                }

                RaisePropertyChanged(() => SelectedFilter);
                // The edit version is derived from the selection, so its binding is refreshed too.
                RaisePropertyChanged(() => SelectedFilterForEditVersion);
            }
        }

        public FilterVM ExpandedFilter
        {
            get { return _expandedFilter; }
            set
            {
                // Only the expanded item carries the save handler. The previous item is detached
                // first so its saves no longer reach this view model.
                if(_expandedFilter != null)
                {
                    _expandedFilter.SaveActionDelegate = null;
                }

                _expandedFilter = value;

                if (_expandedFilter != null)
                {
                    _expandedFilter.SaveActionDelegate = OnSavedExpandedFilter;
                }

                RaisePropertyChanged(() => ExpandedFilter);
            }
        }

        public FilterForEditVM SelectedFilterForEditVersion
        {
            get
            {
                // Returns null when nothing is selected, and otherwise a new edit model on each
                // read.
                if (SelectedFilter == null)
                    return null;
                return SelectedFilter.ForEditVersion;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public int SelectedFilterIndex
        {
            get { return _selectedFilterIndex; }
            set
            {
                Set(() => SelectedFilterIndex, ref _selectedFilterIndex, value);
            }
        }

        public ICommand AddFilterCommand
        {
            get
            {
                return LazyInit(ref _addFilterCommand, () => new RelayCommand(() =>
                {
                    // The placeholder is created once and reused on repeated adds, and the
                    // Contains check keeps it from being listed twice.
                    if (_newFilter == null)
                        _newFilter = new FilterVM(_filtersService.CreateNewFileFilterData());

                    if (!_filtersList.Contains(_newFilter))
                        _filtersList.AddInternal(_newFilter);

                    SelectedFilter = _newFilter;
                    ExpandedFilter = _newFilter;
                }));
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return LazyInit(ref _addCommand, () => new RelayCommand(() =>
                {
                    if(_newFilter == null)
                        _newFilter = new FilterVM(_filtersService.CreateNewFileFilterData());
                    SelectedFilter = _newFilter;
                    ExpandedFilter = _newFilter;
                    // The dialog edits the placeholder, which joins the list only after the dialog
                    // returns true and the data is stored.
                    var res = OpenFilterWindow(this.ExpandedFilter.ForEditVersion);
                    if (res != null)
                    {
                        try
                        {
                            SaveNewAddedItem(res.FilterData);
                            _filtersList.AddInternal(_newFilter);
                        }
                        catch (Exception e)
                        {
                            // A storage error is shown and logged, the placeholder stays out of
                            // the list, and it is cleared either way.
                            MessageBoxHelper.ShowAndLogError(e);
                        }
                        _newFilter = null;
                    }
                }));
            }
        }

        public ICommand RemoveFilterCommand
        {
            get
            {
                // Both remove commands behave the same, and neither runs for null or for the
                // default profile.
                return LazyInit(ref _removeFilterCommand, () => new RelayCommand<FilterVM>(
                                                                   (FilterVM filter) => RemoveFilter(filter),
                                                                   (FilterVM filter) => filter != null && !filter.IsDefaultProfile));
            }
        }

        public ICommand RemoveSingleFilterCommand
        {
            get
            {
                return LazyInit(ref _removeSingleFilterCommand, () => new RelayCommand<FilterVM>(
                                                                   (FilterVM filter) => RemoveFilter(filter),
                                                                   (FilterVM filter) => filter != null && !filter.IsDefaultProfile));
            }
        }

        public ICommand EditFilterCommand
        {
            get
            {
                // Toggles the inline editor for the command parameter, while
                // OpenEditFilterWindowCommand first opens the modal dialog as well.
                return LazyInit(ref _editFilterCommand, () => new RelayCommand<FilterVM>((FilterVM filter) => EditFilter(filter, false)));
            }
        }

        public ICommand OpenEditFilterWindowCommand
        {
            get
            {
                return LazyInit(ref _openEditFilterWindowCommand, () => new RelayCommand<FilterVM>((FilterVM filter) => EditFilter(filter, true)));
            }
        }

        #endregion Properties

        #endregion MVVM

        #region MVVM_logic

        protected override void OnOpen()
        {
            // The service is opened before FilterDatas is read, and each open builds a new list
            // with every record wrapped in a FilterVM.
            _filtersService.Open();
            _filtersList = new FilterVMsList();
            _filtersList.Populate(_filtersService.FilterDatas, item => new FilterVM(item));
        }

        private void SaveNewAddedItem(FilterData filterData)
        {
            // Expects SelectedFilter and _newFilter to be set. The selected item takes the saved
            // values, and the id returned by Add is copied onto the placeholder's data, so
            // BackupTasksCount and later saves use the stored profile id.
            SelectedFilter.filterData = filterData;
            FilterData saved = _filtersService.Add(filterData);
            _newFilter.filterData.ProfileId = saved.ProfileId;
        }

        private FilterForEditVM OpenFilterWindow(FilterForEditVM filterForEdit)
        {
            // A fresh dialog model comes from the container each time, and pointing it at the item
            // makes it clone that item's data.
            FilterForEditVM filterVM = VMContainer.Resolve<FilterForEditVM>();
            if (filterForEdit != null)
                filterVM.FilterVM = filterForEdit.FilterVM;
            filterVM.OpenDialog();
            // Only an explicit true result returns the dialog, and null or false returns null.
            if(filterVM.DialogResult != null)
                if (filterVM.DialogResult.Value)
                    return filterVM;
            return null;
        }

        private void EditFilter(FilterVM selectedFilter, bool editInModal)
        {
            // The modal dialog edits SelectedFilter, not the parameter, and its result is not used
            // here.
            if (editInModal)
                OpenFilterWindow(this.SelectedFilterForEditVersion);

            // Acts as a toggle: editing the expanded filter A again collapses it, while editing
            // another filter B expands B.
            this.ExpandedFilter = ExpandedFilter != selectedFilter ? selectedFilter : null;
        }

        #region handlers

        private void OnSavedExpandedFilter(object sender, FilterData e)
        {
            // Reached through the expanded item's SaveActionDelegate with the edited copy. IsNew
            // is read through a fresh edit model over the item's current data.
            if (_expandedFilter.ForEditVersion.IsNew)
            {
                this.SaveNewAddedItem(e);
                // Saved, it is no longer the placeholder that selecting another filter drops.
                _newFilter = null;
                // SelectedFilter's data object was just replaced, so its bindings re-read it.
                this.RaisePropertyChanged(() => this.SelectedFilter);
            }
            // Re-attaches the save handler to the selected item, which moves the expansion there
            // if it differs.
            this.ExpandedFilter = SelectedFilter;
        }

        #endregion handlers

        #region actions

        private bool ConfirmRemove(string filterName)
        {
            return _dialogPromptsProvider.ShowDeleteFilterConfirmationDialog(filterName);
        }

        private void RemoveFilter(FilterVM filter)
        {
            // The record leaves the service and the list only after the user confirms.
            if (ConfirmRemove(filter.Name))
            {
                _filtersService.Remove(filter.filterData);
                _filtersList.RemoveInternal(filter);
            }
        }

        #endregion actions

        #endregion MVVM_logic

        #region Inject

        /// <summary>
        /// Unity calls this after construction, so the service and the prompt provider are set
        /// before OnOpen and the commands use them.
        /// </summary>
        [InjectionMethod]
        public void Inject(FiltersService filtersService, DialogPromptsProvider dialogPromptsProvider)
        {
            _filtersService = filtersService;
            _dialogPromptsProvider = dialogPromptsProvider;
        }

        #endregion Inject
    }
}
