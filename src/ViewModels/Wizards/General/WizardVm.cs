/*
 * Generic wizard window view model that owns an ordered list of steps sharing one CommonT object.
 * When opened, it builds the steps, injects dependencies, opens and validates each step, then
 * moves to step 0. Navigation goes through the CurrentIndex setter. That setter asks the current
 * step to leave, can cancel the move or close the wizard, opens the new step and rewires change
 * notifications. Step validation and CanNext changes are turned into refreshes of NextAvailable,
 * IsOkVisible and OkAvailable, which drive the buttons. Confirm lets the current step save, runs
 * the subclass's OnFinish, then closes the steps and the window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using iBardWpfClient.Common.Helpers;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using System.Collections.Generic;
using System.Windows.Input;
using Unity;
using ServiceClientCommon;
using WpfUtil.Interactiviti;

namespace iBardWpfClient.ViewModels.Wizards.General
{
    public abstract class WizardVM<CommonT> : WindowViewModel
        where CommonT : new()
    {
        protected WizardVM()
        {
        }

        /// <summary>
        /// -1 means no step is shown. This is the state before OnOpen and after OnClose.
        /// </summary>
        private int _currentIndex = -1;
        public CommonT CommonObject { get; set; }

        public bool IsZeroStepAvailable{ get; set; }
        /// <summary>
        /// Runs when Prev is pressed on step 0, in place of moving back.
        /// </summary>
        public abstract Action ZeroStepAction { get; set; }

        private bool _existsNextStep;
        private bool _existsPrevStep;

        /// <summary>
        /// Each subclass replaces this list through InitSteps.
        /// </summary>
        private List<WizardStepVM<CommonT>> _steps = new List<WizardStepVM<CommonT>>();

        private WizardStepVM _currentStep;

        protected ICommand okPressed;
        public ICommand OKCommand
        {
            get { return LazyInit(ref okPressed, () => new RelayCommand(Confirm)); }
        }

        protected ICommand cancelPressed;
        public ICommand CancelCommand
        {
            get { return LazyInit(ref cancelPressed, () => new RelayCommand(Close)); }
        }

        protected ICommand prevPressed;
        public ICommand PrevCommand
        {
            get { return LazyInit(ref prevPressed, () => new RelayCommand(HandlePrevTab)); }
        }

        protected ICommand nextPressed;
        public ICommand NextCommand
        {
            get { return LazyInit(ref nextPressed, () => new RelayCommand(HandleNextTab)); }
        }

        /// <summary>
        /// Every assignment, including one to the same index, calls OnLeaveStep on the current step
        /// and reopens the target step.
        /// </summary>
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                // True only for a forward move of exactly one step, e.g. 1 to 2. Back moves, jumps
                // and the -1 reset do not record a previous step.
                bool isValid = value - _currentIndex == 1;

                WizardStepVM oldSteap = CurrentStep;

                if (CurrentStep != null)
                {
                    // FailStep cancels the move. FailWizard closes the window, but execution
                    // continues and the index still changes.
                    NextStepEffect nextStepEffect = CurrentStep.OnLeaveStep();

                    switch (nextStepEffect)
                    {
                            //pozostań na starym kroku (np. wtedy gdy zapis nie uda się)
                        case NextStepEffect.FailStep:
                            return;
                        case NextStepEffect.FailWizard:
                            Close();
                            break;
                    }
                    // Unsubscribing before the switch stops the old step from raising button
                    // updates.
                    CurrentStep.PropertyChanged -= OnCurrentStepChanged;
                }

                _currentIndex = value;
                // Example with 3 steps: index 2 gives no Next, index 1 gives Next, and -1 gives
                // neither.
                _existsNextStep = _currentIndex != _steps.Count - 1 && _currentIndex != -1;
                // Index 0 has Prev only when IsZeroStepAvailable, so that ZeroStepAction can be
                // reached.
                _existsPrevStep = (_currentIndex != 0 && _currentIndex != -1) || (_currentIndex == 0 && IsZeroStepAvailable);
                CurrentStep = _currentIndex != -1 ? Steps[CurrentIndex] : null;

                if (isValid && CurrentStep != null && oldSteap != null)
                {
                    CurrentStep.PreviousStep = oldSteap;
                }

                if (CurrentStep != null)
                {
                    // Open is called on every visit, not only the first, so steps must handle
                    // being reopened.
                    CurrentStep.Open();
                    CurrentStep.PropertyChanged += OnCurrentStepChanged;
                }

                // The button state properties are derived, so they are raised here explicitly
                // after the step has changed.
                RaisePropertyChanged(() => CurrentIndex);
                RaisePropertyChanged(() => CurrentDisplayIndex);

                RaisePropertyChanged(() => NextAvailable);
                RaisePropertyChanged(() => IsOkVisible);
                RaisePropertyChanged(() => OkAvailable);

                RaisePropertyChanged(() => PrevAvailable);
            }
        }

        public int CurrentDisplayIndex
        {
            get { return CurrentIndex + 1; }
        }

        public WizardStepVM CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                // IsLastStep depends on CurrentStep, so it is raised only when the step actually
                // changes.
                if (Set(() => CurrentStep, ref _currentStep, value))
                    RaisePropertyChanged(() => IsLastStep);
            }
        }

        public bool IsLastStep
        {
            // Despite its name, this returns the current step's CanNext; it does not compare the
            // index to the step count.
            get { return CurrentStep != null && CurrentStep.CanNext; }
        }

        public List<WizardStepVM<CommonT>> Steps
        {
            get { return _steps; }
            protected set { Set(() => Steps, ref _steps, value); }
        }

        public int StepsCount
        {
            get { return Steps.Count; }
        }

        public bool NextAvailable
        {
            // Needs a following step, and the current step must have no errors and allow Next.
            get { return _existsNextStep && CurrentStep != null && !_currentStep.ErrorCollection.HasError && _currentStep.CanNext; }
        }

        public bool IsOkVisible
        {
            // OK takes Next's place: it is visible only when finishing is allowed and Next is not.
            get { return OkAvailable && !NextAvailable; }
        }

        public bool PrevAvailable
        {
            get { return _existsPrevStep; }
        }

        public bool OkAvailable
        {
            get
            {
                // Finishing needs the current step to allow Next and no step to have errors. An
                // empty step list with a current step would pass the All check.
                if (CurrentStep == null || !CurrentStep.CanNext)
                    return false;

                return Steps.All(step => !step.ErrorCollection.HasError);
            }
        }

        protected abstract void OnFinish();

        protected abstract void InitSteps();

        protected override void OnOpen()
        {
            InitSteps();
            // Each step gets the shared object before BuildUp and Open, so injected members and
            // open logic can already use it.
            if (_steps != null && _steps.Count != 0)
            {
                foreach (var stepVm in Steps)
                {
                    stepVm.CommonObject = this.CommonObject;
                    VMContainer.Instance.BuildUp(stepVm.GetType(), stepVm);
                    stepVm.Open();
                    // Validating up front fills every step's error collection, so OkAvailable
                    // reflects all steps from the start.
                    stepVm.Validate();
                    stepVm.Validated += OnStepVmValidated;
                }
                // Setting index 0 opens step 0 a second time and subscribes to its CanNext
                // changes.
                CurrentIndex = 0;
            }
            // Raised even when there are no steps, so the bindings start with current values.
            OnStepVmValidated(null,null);
        }

        protected override void OnClose()
        {
            // The reset makes the current step run OnLeaveStep and unsubscribe before the steps
            // are closed.
            CurrentIndex = -1;

            foreach (var stepVm in Steps)
            {
                stepVm.Validated -= OnStepVmValidated;
                stepVm.Close();
            }
            // Clearing the list lets the next OnOpen rebuild steps through InitSteps.
            Steps.Clear();
        }

        private void Confirm()
        {
            var currentStepVM = CurrentStep;
            if (currentStepVM != null)
                currentStepVM.OnLeaveStep();

            OnFinish();

            foreach (var stepVM in Steps)
            {
                stepVM.Close();
            }

            Close();
        }

        private void OnStepVmValidated(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => OkAvailable);
            RaisePropertyChanged(() => NextAvailable);
            RaisePropertyChanged(() => IsOkVisible);
        }

        private void HandlePrevTab()
        {
            // On the first step Prev never changes the index. It only runs ZeroStepAction, when
            // one is set.
            if (CurrentIndex == 0)
            {
                if (ZeroStepAction != null)
                {
                    ZeroStepAction();
                }
                return;
            }
            CurrentIndex -= 1;
            // This applies to the newly shown step, so returning to a page hides its errors.
            CurrentStep.ErrorVisibility = false;
        }

        private void HandleNextTab()
        {
            // Errors are shown on the step being left, so a blocked Next tells the user why.
            CurrentStep.ErrorVisibility = true;

            if (!CurrentStep.ErrorCollection.HasError)
            {
                // Advances one step, which records the previous step. The new page starts with its
                // errors hidden.
                CurrentIndex += 1;
                CurrentStep.ErrorVisibility = false;
            }
            RaisePropertyChanged(() => OkAvailable);
        }

        private void OnCurrentStepChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only CanNext changes affect the buttons. Other step properties are ignored.
            if (args.PropertyName == "CanNext")
            {
                RaisePropertyChanged(() => NextAvailable);
                RaisePropertyChanged(() => IsOkVisible);
                RaisePropertyChanged(() => OkAvailable);
            }
        }
    }
}
