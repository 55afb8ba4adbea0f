/*
 * Extends the file task item with optional login credentials for a network share. The constructor
 * looks up the task's stored credentials by CredentialsId and caches the login, the password and a
 * use flag. A separate ShowDetailedInfoCommand, hiding the base one, passes those values to the
 * properties dialog. On OK it caches what the dialog returns and stores new credentials through
 * the task management facade only when the dialog reports them changed.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using iBardWpfClient.ViewModels.Modals.Actions;
using System.Windows.Input;
using iBardWpfClient.Common.Collections;
using ServiceClientCommon;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using iBardWpfClient.ViewModels.Modals;
using IBardCoreStructure.DataElements;


namespace iBardWpfClient.ViewModels.Items.Tasks
{
    /// <summary>
    /// View model for shares backup task.
    /// </summary>
    public class TaskSmbVM : TaskFileVM
    {
        #region PRIVATE FIELDS

        readonly IServiceFacade _serviceFacade;
        OrdinaryCredentials _credentials;
        string _userPassword;
        string _login;
        bool _useCredentials;

        ICommand _showDetailedInfoCommand;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskSmbVM"/> class.
        /// Fill nesessary data.
        /// </summary>
        /// <param name="task">Source task.</param>
        /// <param name="filesSchedules">File backup schedules.</param>
        /// <param name="filterDatas">Filters.</param>
        /// <exception cref="Exception">If unsupported task type.</exception>
        public TaskSmbVM(IBackupTask task, IEnumerable<IScheduleDescriptor> filesSchedules, FilterDatasList filterDatas,
			BackupNotificationsVM backupNotificationsVM, BackupNotificationsService notificationsService)
            : base(task, filesSchedules, filterDatas, backupNotificationsVM,  notificationsService)
        {
            // Resolved once from the container; both the credential lookup and UpdateCredentials
            // go through it.
            _serviceFacade = ModelContainer.Resolve<IServiceFacade>();

            var credentials = synchronizationRoot.CredentialsId;
            if (credentials != null)
            {
                // A missing entry returns null here, and the task is then shown without
                // credentials.
                var cred = _serviceFacade.CredentialsStore.TryFindCredentials((int)synchronizationRoot.CredentialsId);
                if (cred != null)
                {
                    // Only the User and Password of ordinary credentials are read.
                    _credentials = cred as OrdinaryCredentials;

                    _login = _credentials.User;
                    _userPassword = _credentials.Password;
                    _useCredentials = true;
                }
                else _useCredentials = false;
            }
            else  _useCredentials = false;
        }

        #endregion

        #region COMMANDS


        /// <summary>
        /// Show task detailed info.
        /// </summary>
        public ICommand ShowDetailedInfoCommand
        {
            get
            {

                return LazyInit(ref _showDetailedInfoCommand, () =>
                	new RelayCommand(() =>
					{
						var propertiesVM = VMContainer.Resolve<PropertiesVM>();
						propertiesVM.OpenDialog(BackupTask, _login, _userPassword, _useCredentials,
												filesSchedules, filterDatas,
												CurrentSchedule, CurrentFilter);

						if (propertiesVM.DialogResult != null)
						{
							if (propertiesVM.DialogResult.Value)
							{
								// The cached values are replaced on every OK, whether or not the
								// credentials were changed.
								_login = propertiesVM.Login;
								_userPassword = propertiesVM.UserPassword;
								_useCredentials = propertiesVM.UseCredentials;

							    // Credentials are stored only on a reported change, so repeating
							    // OK with the same values writes nothing.
							    if (propertiesVM.CredentialsChanged)
							        UpdateCredentials();

								if (CurrentSchedule != propertiesVM.CurrentSchedule)
								    CurrentSchedule = propertiesVM.CurrentSchedule;

                                if(!CurrentFilter.Equals(propertiesVM.CurrentFilter))
                                    CurrentFilter = propertiesVM.CurrentFilter;

                                // Unlike the base command, this one does not read the VSS and
                                // hashsum flags back from the dialog.
                                IsCompressed = propertiesVM.IsCompressed;
							}
						}
					},
					() => true));
            }
        }

        #endregion

        #region PRIVATE FUNCTIONS

        private void UpdateCredentials()
        {
            // With the flag cleared the task's credentials are replaced by null; otherwise a fresh
            // object is built from the cached login and password.
            _credentials = (_useCredentials) ? new OrdinaryCredentials(_login, _userPassword) : null;
            _serviceFacade.TaskManagementFacade.UpdateTaskCredentials(synchronizationRoot, _credentials);  
            
        }
        
        #endregion
    }
}
