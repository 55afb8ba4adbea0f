/*
 * Wraps the workspace filters view model as the filter-choice step of the files backup wizard.
 * Commands, the filter list and the edit copy are forwarded from the inner view model. Its
 * SelectedFilter notices are re-raised here together with ForEdit, followed by a revalidation. The
 * chosen filter is written to the shared wizard object on leaving the step and restored from it on
 * opening.
 */
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Wizards.General;
using System.Windows.Input;
using iBardWpfClient.Infrastructure;
using System.Collections.ObjectModel;
using ProfileContentVM = iBardWpfClient.ViewModels.Workspaces.FiltersVM;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class FiltersVM : WizardStepVM<FilesBackupWizardObject>
    {
        /// <summary>
        /// Created on first open; every member below reads it, so none may be used before
        /// OnFirstOpen runs.
        /// </summary>
        private ProfileContentVM _filtersVM;

        #region commands
        public ICommand AddCommand
        {
            get
            {
                return _filtersVM.AddCommand;
            }
        }        

        public ICommand AddFilterCommand
        {
            get
            {
                return _filtersVM.AddFilterCommand;
            }
        }

        public ICommand RemoveFilterCommand
        {
            get
            {
                return _filtersVM.RemoveFilterCommand;
            }
        }

        public ICommand RemoveSingleFilterCommand
        {
            get
            {
                return _filtersVM.RemoveSingleFilterCommand;
            }
        }

        public ICommand EditFilterCommand
        {
            get
            {
                return _filtersVM.EditFilterCommand;
            }
        }
        #endregion

        #region properties
        public override string Title { get { return Language.Resource.ChooseFilter; } }

        public ObservableCollection<FilterVM> FiltersList
        {
            get{
                return _filtersVM.FiltersList;
            }            
        }
        
        public FilterVM SelectedFilter
        {
            get
            {
                return _filtersVM.SelectedFilter;
            }
            set
            {
                _filtersVM.SelectedFilter = value;
                // Clearing the selection skips the edit and the notices but still revalidates.
                if (_filtersVM.SelectedFilter != null)
                {
                    // The edit command takes the filter itself, which it expands for editing.
                    _filtersVM.EditFilterCommand.Execute(value);
                    RaisePropertyChanged(() => SelectedFilter);
                    RaisePropertyChanged(() => ForEdit);
                    RaisePropertyChanged(() => SelectedIndex);
                }
                Validate();
            }
        }

        public int SelectedIndex
        {
            get { 
                // Returns the ItemIndex of the selected filter, or -1 when nothing is selected.
                if(_filtersVM.SelectedFilter != null)
                    return _filtersVM.SelectedFilter.ItemIndex; 
                return -1; }
        }

        public FilterForEditVM ForEdit
        {
            get
            {
                return _filtersVM.SelectedFilterForEditVersion;
            }
        }

        #endregion

        public override NextStepEffect OnLeaveStep()
        {
            CommonObject.SelectedFilter = _filtersVM.SelectedFilter;
            return NextStepEffect.Proceed;
        }

        protected override void OnFirstOpen()
        {
            ErrorVisibility = false;
            _filtersVM = VMContainer.BuildUpNew<ProfileContentVM>();
            _filtersVM.Open();

            _filtersVM.PropertyChanged += OnFiltersVMPropertyChanged;

            // Picks the first filter, so the list must hold at least one; an empty list throws
            // here.
            _filtersVM.SelectedFilter = FiltersList[0];
            
            // Seeds CommonObject.SelectedFilter with that first filter, so OnOpen, which reads it
            // back, does not restore null.
            OnLeaveStep();
        }

        protected override void OnOpen()
        {
            _filtersVM.SelectedFilter = CommonObject.SelectedFilter;            
            // The restored filter also becomes the expanded one.
            _filtersVM.ExpandedFilter = _filtersVM.SelectedFilter;  
        }

        protected override void OnClose()
        {
            // Closes the inner view model; the instance is kept, and OnOpen reuses it.
            _filtersVM.Close();
        }

        protected override void InitValidation()
        {
            AddValidationRule("SelectedFilter",
                              (() =>
                              {
                                  // A filter whose ProfileId is 0 is reported as unsaved; having
                                  // no selection passes.
                                  if (SelectedFilter != null && SelectedFilter.ProfileId == 0)
                                      return "Not saved profile!";
                                  return null;
                              }));
        }

        private void OnFiltersVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedFilter changes are forwarded, so a selection made inside the inner view
            // model reaches the bindings and validation here too.
            if (e.PropertyName == "SelectedFilter")
            {
                RaisePropertyChanged(e.PropertyName);
                RaisePropertyChanged(() => ForEdit);
                Validate();
            }
        }

    }
}
