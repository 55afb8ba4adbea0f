/*
 * Drives a multi-step wizard window over a list of step view models. SelectedIndex is the single
 * point of navigation: it recomputes Next and Prev and makes the chosen step CurrentModel, which
 * opens it. Each step shown is recorded, so closing the window closes it. OK is offered only on
 * the last step, and only while no step reports errors and allDataSaved holds; step Validated
 * events and navigation re-raise it. Next advances only when the current step has no errors, and
 * Prev on the first step runs ZeroStepAction instead of moving back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Wizards
{
    public class WizardVM : WindowViewModel
    {
        private int _selectedIndex = -1;
        /// <summary>
        /// DBBackupWizardVM clears this while its schedule step is saving, which keeps OK disabled.
        /// </summary>
        protected bool allDataSaved = true;
        private bool _nextAvailable;
        private bool _prevAvailable;
        private List<BaseViewModel> _wizardVMsList = new List<BaseViewModel>();
        /// <summary>
        /// Steps shown at least once; because it is a set, a step revisited many times is closed
        /// only once.
        /// </summary>
        private readonly HashSet<BaseViewModel> _openedViewModels = new HashSet<BaseViewModel>();

        #region commands

        protected ICommand okCommand;
        public virtual ICommand OkCommand
        {
            get
            {
                return LazyInit(ref okCommand, () => new RelayCommand(() =>
                {
                    // The default OK only makes the last step show its errors; an empty list
                    // throws here.
                    WizardVMsList[WizardVMsList.Count - 1].ErrorVisibility = true;
                }));
            }
        }

        protected ICommand cancelCommand;
        public virtual ICommand CancelCommand
        {
            get
            {
                return LazyInit(ref cancelCommand, () => new RelayCommand(Close));
            }
        }

        protected ICommand prevCommand;
        public virtual ICommand PrevCommand
        {
            get
            {
                return LazyInit(ref prevCommand, () => new RelayCommand(HandlePrevTab));
            }
        }

        protected ICommand nextCommand;
        public virtual ICommand NextCommand
        {
            get
            {
                return LazyInit(ref nextCommand, () => new RelayCommand(HandleNextTab));
            }
        }

        public bool IsZeroStepAvailable { get; set; }

        public Action ZeroStepAction { get; set; }
        #endregion

        #region properties

        #region indexed

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                // An empty list forces -1, whatever value was assigned.
                if (WizardVMsList.Count == 0)
                {
                    _selectedIndex = -1;
                    NextAvailable = false;
                    PrevAvailable = false;
                }
                else
                {
                    NextAvailable = _selectedIndex != (WizardVMsList.Count - 1) && _selectedIndex != -1;
                    // Example with three steps: index 0 turns Next on, and Prev only if
                    // IsZeroStepAvailable; index 1 turns both on; index 2 turns on Prev only.
                    PrevAvailable = (_selectedIndex != 0 && _selectedIndex != -1) || (_selectedIndex == 0 && IsZeroStepAvailable);
                }
                // There is no range check, so an index beyond the list throws here.
                CurrentModel = _selectedIndex != -1 ? WizardVMsList[SelectedIndex] : null;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        private BaseViewModel _currentModel;
        public BaseViewModel CurrentModel
        {
            get { return _currentModel; }
            set
            {
                _currentModel = value;
                if (_currentModel != null)
                {
                    // Open runs every time a step is shown, not just the first time.
                    _currentModel.Open();
                    _openedViewModels.Add(_currentModel);
                }
                RaisePropertyChanged(() => CurrentModel);
            }
        }

        public List<BaseViewModel> WizardVMsList
        {
            get
            {
                return _wizardVMsList;
            }
            set
            {
                // Moves the Validated subscription from the old steps to the new ones, so
                // OkAvailable tracks only the current steps.
                if (_wizardVMsList != null)
                {
                    foreach (BaseViewModel vm in _wizardVMsList)
                    {
                        vm.Validated -= OnViewModelValidated;
                    }
                }
                _wizardVMsList = value;
                foreach (BaseViewModel vm in _wizardVMsList)
                {
                    vm.Validated += OnViewModelValidated;
                }
                RaisePropertyChanged(() => WizardVMsList);
            }
        }
        #endregion

        #region availability

        public bool NextAvailable
        {
            get { return _nextAvailable; }
            set { Set(() => NextAvailable, ref _nextAvailable, value); }
        }

        public bool PrevAvailable
        {
            get { return _prevAvailable; }
            set { Set(() => PrevAvailable, ref _prevAvailable, value); }
        }

        public bool OkAvailable
        {
            get
            {
                // Example: three error-free steps, allDataSaved true, index 1: NextAvailable is
                // true, so OK is false; at index 2 it is true. With no steps it equals
                // allDataSaved.
                var errorsAvailable = allDataSaved;
                for (int i = 0; i < _wizardVMsList.Count; i++)
                {
                    errorsAvailable &= !_wizardVMsList[i].ErrorCollection.HasError;
                }
                return errorsAvailable && !NextAvailable;
            }
            set
            {
                // The assigned value is ignored; setting only re-raises the change notice.
                RaisePropertyChanged(() => OkAvailable);
            }
        }
        #endregion

        #endregion

        protected override void OnClose()
        {
            base.OnClose();
            // Every step ever shown is closed once, then the set is emptied, so a reopened wizard
            // starts tracking anew.
            foreach (var viewModel in _openedViewModels)
            {
                viewModel.Close();
            }
            _openedViewModels.Clear();
        }

        private void OnViewModelValidated(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => OkAvailable);
        }

        private void HandlePrevTab()
        {
            // On the first step Prev never goes to -1; it runs ZeroStepAction if one is set and
            // otherwise does nothing.
            if (SelectedIndex == 0)
            {
                if (ZeroStepAction != null)
                {
                    ZeroStepAction();
                }
                return;
            }
            --SelectedIndex;
            RaisePropertyChanged(() => OkAvailable);
        }

        private void HandleNextTab()
        {
            CurrentModel.ErrorVisibility = true;
            if (!CurrentModel.ErrorCollection.HasError)
                ++SelectedIndex;
            RaisePropertyChanged(() => OkAvailable);
        }
    }
}
