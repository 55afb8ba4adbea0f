/*
 * Hosts the backup wizards in one window, starting on a zero step where the user picks database
 * backup, network-location backup, file backup or file synchronization. Each add command resolves
 * the chosen wizard from VMContainer and hands it ZeroStepAction so it can bring the picker back.
 * The command then makes the wizard CurrentModel, which opens it and subscribes to its Closed, and
 * sets the window title. The first three commands go through the curtain controller with the
 * matching availability flag. That controller is built with a callback that sets
 * UnavailableActionPerformed to true. When the current wizard closes, this window closes as well,
 * and OnClose detaches the handler and clears CurrentModel.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Wizards.DBBackup;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.FilesSynchronizationVM;
using iBardWpfClient.ViewModels.Wizards.General;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;
using Language;
using Unity;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using WpfUtil.Helpers;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.Views.Helpers;
using ServiceClientCommon;
using iBardWpfClient.Services.Providers;

namespace iBardWpfClient.ViewModels.Wizards
{
    public class BackupWizardVM : WindowViewModel
    {
        #region fields
        /// <summary>
        /// Assigned only through CurrentModel so that Open and the Closed subscription always
        /// happen.
        /// </summary>
        private BaseViewModel _currentModel;

        private ICommand _addDatabaseBackupCommand;
        private ICommand _addNetworkLocationBackupCommand;
        private ICommand _addFileBackupCommand;
        private ICommand _addSynchronizationCommand;

        private string _windowTitle;

        /// <summary>
        /// Set true by the curtain controller's callback. Each add command resets it to false
        /// before opening a wizard, and OnClose resets it too.
        /// </summary>
        private bool _unavailableActionPerformed;
        private CurtainController _curtainController;

        private IServiceFacade _serviceFacade;

        private BackupTasksService _tasksService;
        #endregion
        #region public

        /// <summary>
        /// The commands and the enabled properties read these fields, so they depend on Unity
        /// having called this.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade,BackupTasksService tasksService, CurtainControllersFactory curtainControllersFactory)
        {
            _serviceFacade = serviceFacade;
            _tasksService = tasksService;
            _curtainController = curtainControllersFactory.
                CreateCurtainController(() => UnavailableActionPerformed = true);
        }

        public BaseViewModel CurrentModel
        {
            get
            {
                return _currentModel;
            }
            // Assigning opens the new model and subscribes Vm_Closed. The previous model is
            // neither closed nor unsubscribed here, so a later Closed from it still reaches
            // Vm_Closed. Assigning null only raises the change.
            set
            {
                _currentModel = value;
                if(_currentModel!=null)
                {
                    _currentModel.Closed += Vm_Closed;
                    _currentModel.Open();
                }
                RaisePropertyChanged(() => CurrentModel);
            }
        }

        public bool UnavailableActionPerformed
        {
            get { return _unavailableActionPerformed; }
            set { Set(()=>UnavailableActionPerformed, ref _unavailableActionPerformed, value); }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; RaisePropertyChanged(()=>WindowTitle); }
        }


        /// <summary>
        /// Availability is read live on every get, with no change notification.
        /// </summary>
        public bool IsNetworkBackupEnabled
        {
            get { return _serviceFacade.AvailableFeatures.NetworkLocationAvailable; }
        }

        public bool IsFileBackupEnabled
        {
            get { return _serviceFacade.AvailableFeatures.BackupAvailable; }
        }

        public bool IsDbBackupEnabled
        {
            get { return _tasksService.IsDBBackupEnabled; }
        }

        /// <summary>
        /// True shows the wizard picker layer; OnOpen and ZeroStepAction set it true, and the add
        /// commands set it false.
        /// </summary>
        private bool _isZeroStepVisible;

        public bool IsZeroStepVisible
        {
            get
            {
                return _isZeroStepVisible;
            }
            set
            {
                _isZeroStepVisible = value;
                RaisePropertyChanged(() => IsZeroStepVisible);
            }
        }
        public ICommand AddDatabaseBackupCommand
        {
            get
            {
                return LazyInit(ref _addDatabaseBackupCommand, () => new RelayCommand(
                    () =>
                    {
                        _curtainController.PerformPotientallyUnavailableAction(IsDbBackupEnabled, ()=> 
                        {
                            UnavailableActionPerformed = false;
                            // A second click for the same kind of wizard already shown only
                            // hides the zero step.
                            if (CurrentModel is DBBackupControlWizardVM)
                            {
                                IsZeroStepVisible = false;
                                return;
                            }
                            // The database wizard comes from an action view model that validates
                            // first. A null result returns before the picker is hidden, so the
                            // zero step and title stay as they were.
                            var wizardAction = VMContainer.Resolve<DBBackupWizardActionVM>();
                            var wizardVM = wizardAction.ValidateAndGetWizardVM();
                            if (wizardVM == null)
                                return;
                            IsZeroStepVisible = false;
                            wizardVM.ZeroStepAction = ZeroStepAction;//Context: splitbutton add from UI //Behavior: raise zero step layer
                            CurrentModel = wizardVM;
                            WindowTitle = Resource.OBCKP_Title;
                        });
                    }, () => true));
            }
        }

        public ICommand AddNetworkLocationBackupCommand
        {
            get
            {
                return LazyInit(ref _addNetworkLocationBackupCommand, () => new RelayCommand(
                    () =>
                    {
                        _curtainController.PerformPotientallyUnavailableAction(IsNetworkBackupEnabled, () =>
                        {
                            // The zero step is hidden even when the same wizard is already
                            // current.
                            IsZeroStepVisible = false;
                            UnavailableActionPerformed = false;
                            if (CurrentModel is NetworkBackupControlWizardVM)
                                return;
                            // Reached only when a different wizard, or none, is current, so the
                            // current network wizard is never replaced by another.
                            var wizardVM = VMContainer.Resolve<NetworkBackupControlWizardVM>();
                            wizardVM.ZeroStepAction =  ZeroStepAction;//Context: splitbutton add from UI //Behavior: raise zero step layer
                            CurrentModel = wizardVM;
                            WindowTitle = Resource.SMB_WizardTitle;
                        });
                    }, () => true));
            }
        }

        public ICommand AddFileBackupCommand
        {
            get
            {
                return LazyInit(ref _addFileBackupCommand, () => new RelayCommand(
                    () =>
                    {
                        _curtainController.PerformPotientallyUnavailableAction(IsFileBackupEnabled, () =>
                        {
                            IsZeroStepVisible = false;
                            UnavailableActionPerformed = false;
                            if (CurrentModel is FilesBackupControlWizardVM)
                                return;
                            var wizardVM = VMContainer.Resolve<FilesBackupControlWizardVM>();
                            wizardVM.ZeroStepAction = ZeroStepAction;//Context: splitbutton add from UI //Behavior: raise zero step layer
                            CurrentModel = wizardVM;
                            WindowTitle = Resource.FilesBackupWizardTitle;
                        });
                    }, () => true));
            }
        }
        public ICommand AddSynchronizationCommand
        {
            get
            {
                // Unlike the other add commands this one does not go through the curtain
                // controller, so it runs whatever the available features are. It also marks the
                // zero step as available on the wizard before passing ZeroStepAction.
                return LazyInit(ref _addSynchronizationCommand, () => new RelayCommand(() =>
                {
                    IsZeroStepVisible = false;
                    UnavailableActionPerformed = false;
                    if (CurrentModel is FilesSynchronizationWizardVM)
                        return;
                    var wizardVM = VMContainer.Resolve<FilesSynchronizationWizardVM>();
                    wizardVM.IsZeroStepAvailable = true;
                    wizardVM.ZeroStepAction = ZeroStepAction;
                    CurrentModel = wizardVM;
                    WindowTitle = Resource.FilesSynchronizationWizardTitle;
                }));
            }
        }

        public ICommand CancelCommand
        {
            // Each get builds a new RelayCommand, unlike the lazily cached commands.
            get { return new RelayCommand(Close); }
        }

        private RelayCommand _changePlanCommand;
        public ICommand ChangePlanCommand
        {
            get
            {
                return LazyInit(ref _changePlanCommand, () => new RelayCommand(() =>
                {
                    _curtainController.ChangePlanAction();
                }));
            }
        }
        #endregion
        /// <summary>
        /// Every open starts on the picker with an empty title.
        /// </summary>
        protected override void OnOpen()
        {
            WindowTitle = string.Empty;
            IsZeroStepVisible = true;
            base.OnOpen();
        }

        /// <summary>
        /// Brings the picker back but leaves CurrentModel as it is, so choosing the same kind again
        /// hits the type checks in the add commands.
        /// </summary>
        private void ZeroStepAction() 
        {
            IsZeroStepVisible = true;
            WindowTitle = string.Empty;
        }

        protected override void OnClose()
        {
            UnavailableActionPerformed = false;
            // Unsubscribes before clearing so the old model's later Closed no longer closes this
            // window. Vm_Closed itself calls Close, which lands here.
            if (CurrentModel != null)
                CurrentModel.Closed -= Vm_Closed;
            CurrentModel = null;
            base.OnClose();
        }

        /// <summary>
        /// A Closed from any model this window subscribed to closes the whole window.
        /// </summary>
        private void Vm_Closed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
