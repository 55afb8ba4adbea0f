/*
 * Collects database backup settings across wizard steps and, on OK, registers backup tasks for the
 * chosen databases. The step view models live in a DBBackupVMsContainer. Assigning it rebuilds the
 * step list, selects the first step and watches the schedule step, so OK stays disabled while that
 * step is saving. The container is created on open and dropped on close, so each opening starts
 * from fresh steps. OK reads all settings on a background worker and closes the window straight
 * away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ServiceClientCommon;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Items.Tree;
using IBardCommon.Paths;
using GalaSoft.MvvmLight.CommandWpf;
using Utils;



namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupWizardVM : WizardVM
    {
        private IServiceFacade _serviceFacade;
        private DBBackupVMsContainer _vmsContainer;

        public DBBackupWizardVM()
        {
            // Enables Prev on the first step, where WizardVM runs ZeroStepAction instead of moving
            // back.
            IsZeroStepAvailable = true;
        }

        [Unity.InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _serviceFacade = serviceFacade;
        }

        #region commands

        public override ICommand OkCommand
        {
            get
            {
                return LazyInit(ref okCommand, () => new RelayCommand(
                    () =>
                        {
                            BackgroundWorker worker = new BackgroundWorker();
                            // Captured before Close, because OnClose sets VmsContainer to null
                            // while the worker still needs the steps' values.
                            DBBackupVMsContainer vmsContainer = VmsContainer;
                            worker.DoWork += (param0, param1) =>
                                {
                                    try
                                    {
                                        // Runs on a worker thread. A failure is logged and then
                                        // shown as a warning.
                                        HandleNewBackupTaskCreated(vmsContainer);
                                    }
                                    catch (Exception exc)
                                    {
                                        Logger.WriteException(exc);
                                        MessageBoxHelper.ShowWarning(exc.Message);
                                    }
                                };
                            worker.RunWorkerAsync();
                            Close();
                        }));
            }
        }
        #endregion

        #region properties

        public DBBackupVMsContainer VmsContainer
        {
            get { return _vmsContainer; }
            set
            {
                // Unhooks the old schedule step, so a discarded container no longer updates
                // OkAvailable.
                if (_vmsContainer != null)
                    _vmsContainer.ScheduleVm.PropertyChanged -= OnScheduleVmPropertyChanged;
                _vmsContainer = value;
                if (_vmsContainer != null)
                {
                    // The list must be set before SelectedIndex, because that setter indexes into
                    // it and opens the chosen step.
                    WizardVMsList = VmsContainer.AsList();
                    SelectedIndex = 0;
                    VmsContainer.ScheduleVm.PropertyChanged += OnScheduleVmPropertyChanged;
                }
                else
                {
                    // With no container the wizard shows no step: index -1 disables Next and Prev
                    // and clears CurrentModel.
                    WizardVMsList = new List<BaseViewModel>();
                    SelectedIndex = -1;
                }
            }
        }
        #endregion

        protected override void OnOpen()
        {
            if (VmsContainer == null)
                VmsContainer = new DBBackupVMsContainer();
        }

        protected override void OnClose()
        {
            // Closes every opened step before the container is dropped.
            base.OnClose();
            VmsContainer = null;
        }

        private void HandleNewBackupTaskCreated(DBBackupVMsContainer vmsContainer)
        {
            string serverName = vmsContainer.ConnectionVM.SelectedServer;
            AuthenticationType authenticationType = vmsContainer.ConnectionVM.AuthenticationType;
            string login = vmsContainer.ConnectionVM.Login;
            string password = vmsContainer.ConnectionVM.Password;
            IBardVisualRemotePath ibardLogPath = IBardVisualRemotePath.Wrap(vmsContainer.ConnectionVM.IBardPath);
            // A copy of the selection, so later changes in the step do not alter the list being
            // sent.
            IList<DatabaseEntry> selectedDatabases = new List<DatabaseEntry>(vmsContainer.DatabasesVm.SelectedDB);
            ScheduleDescriptorVM scheduleDescriptor = vmsContainer.ScheduleVm.SelectedScheduleDescriptor;
            uint maxBackupsCount = vmsContainer.ScheduleVm.MaximumDBBackups;
            uint maxIncrementalBackupCount = vmsContainer.ScheduleVm.MaximumDifferentialDBBcakups;
            bool compressionValue = vmsContainer.ScheduleVm.Compression;
            // Encryption becomes a yes/no flag here: only AES256 counts as encrypted, and any
            // other type sends false.
            bool encryptionValue = vmsContainer.ScheduleVm.EncryptionType == EncryptionType.AES256;

            List<string> databases = new List<string>(selectedDatabases.Select<DatabaseEntry, string>(
                (DatabaseEntry database) =>
                {
                    return database.DatabaseName;
                }));
            // A null SelectedScheduleDescriptor throws at ProfileId; the worker's catch logs it
            // and shows it as a warning.
            _serviceFacade.TaskManagementFacade.AddDatabasesBackupTasks(databases,
                new NewDBBackupParams(serverName, maxBackupsCount, authenticationType, login,
                                       password, ibardLogPath, scheduleDescriptor.ProfileId,
                                       maxIncrementalBackupCount, compressionValue, encryptionValue), WpfGuiProvider.CurrentContext);
        }

        private void OnScheduleVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSavingData")
            {
                // While the schedule step is saving, allDataSaved is false, which makes
                // OkAvailable false whatever the step errors are.
                allDataSaved = !VmsContainer.ScheduleVm.IsSavingData;
                RaisePropertyChanged(() => OkAvailable);
            }
        }
    }
}
