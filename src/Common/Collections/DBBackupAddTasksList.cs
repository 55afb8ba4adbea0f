/*
 * Queues database-backup requests and opens a backup wizard for them one at a time. Add stores
 * each request. Once ViewModelsCreated has been called and no wizard is open, RunTasks takes the
 * oldest request, starts building and opening its wizard on a thread-pool thread, and marks a
 * window as open. OnWizardClosed clears that mark and starts the next request. The list and both
 * flags are changed only under a lock on the instance.
 */
using System.Collections.Generic;
using System.Threading;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.HighLevelLogic;
using IBardCommon.Paths;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Wizards.DBBackup;
using System;

namespace iBardWpfClient.Common.Collections
{
    class DBBackupAddTasksList
    {
        private readonly List<DBBackupData> _list = new List<DBBackupData>();

        private bool _viewModelsReady;
        /// <summary>
        /// Set as soon as a wizard is started and cleared by its Closed event; while it is set, new
        /// requests only wait in the list.
        /// </summary>
        private bool _windowOpened;
        private readonly IUserQueriesFacade _userQueriesFacade;

        private DBBackupWizardVM _wizard;
        private DBBackupWizardVM Wizard
        {
            get { return _wizard; }
            // The Closed handler is attached only on the first assignment, while the backing field
            // is still null.
            set
            {
                var isNull = _wizard == null;
                _wizard = value;
                if (isNull)
                {
                    _wizard.Closed += OnWizardClosed;
                }
            }
        }

        /// <summary>
        /// Add task to the queue.
        /// </summary>
        /// <exception cref="System.Exception"/>
        public void Add(DBBackupData task)
        {
            lock (this)
            {
                // Otherwise the task just waits until ViewModelsCreated or OnWizardClosed runs the
                // queue.
                if (_viewModelsReady && !_windowOpened)
                {
                    _list.Add(task);
                    RunTasks();
                    return;
                }

                _list.Add(task);
            }
        }

        public DBBackupAddTasksList(IUserQueriesFacade userQueriesFacade)
        {
            _userQueriesFacade = userQueriesFacade;
        }

        /// <summary>
        /// Used when MainWindow is visible.
        /// </summary>
        /// <exception cref="System.Exception"/>
        public void ViewModelsCreated()
        {
            lock (this)
            {
                _viewModelsReady = true;
                RunTasks();
            }
        }

        /// <exception cref="System.Exception"/>
        private void OnWizardClosed(object sender, EventArgs e)
        {
            lock (this)
            {
                _windowOpened = false;
                RunTasks();
            }
        }

        /// <exception cref="System.Exception"/>
        private void RunTasks()
        {
            // Callers already hold this lock; Monitor locks are reentrant, so the nested lock on
            // the same thread does not block.
            lock (this)
            {
                // At most one iteration runs per call, because the flag is set after the first
                // window is started; e.g. with three queued requests, one wizard starts and two
                // stay queued.
                while (_list.Count > 0 && !_windowOpened)
                {
                    ShowDBBackupTaskWindow(_list[0]);
                    _list.Remove(_list[0]);
                    _windowOpened = true;
                }
            }
        }

        /// <exception cref="System.Exception"/>
        private void ShowDBBackupTaskWindow(DBBackupData backupData)
        {
            // The lock is not held in here: RunTasks returns before the wizard is built, and the
            // assignment to Wizard happens on the worker thread.
            ThreadPool.QueueUserWorkItem(param =>
            {
                Wizard = VMContainer.Resolve<DBBackupWizardVM>();
                // The connection view model starts with the request's server; a null or false
                // authorization flag selects Windows authentication, and only true selects
                // credentials.
                var vmContainer = new DBBackupVMsContainer
                {
                    ConnectionVM =
                    {
                        SelectedServer = backupData.ServerName,
                        AuthenticationType = backupData.UserLoginAuthorization == true
                            ? AuthenticationType.Credentials
                            : AuthenticationType.Windows
                    }
                };

                if (vmContainer.ConnectionVM.AuthenticationType == AuthenticationType.Credentials)
                {
                    vmContainer.ConnectionVM.Login = backupData.User;
                    vmContainer.ConnectionVM.Password = backupData.Password;
                }

                // Without a remote path in the request, the user's root remote path is used; the
                // handle is disposed once the path is read.
                if (backupData.RemotePath == null)
                {
                    using (var handle = _userQueriesFacade.GetUserRootHandle())
                    {
                        vmContainer.ConnectionVM.IBardPath = ((IBardPath)handle.GetRemotePath()).FullPath;
                    }
                }
                else
                {
                    vmContainer.ConnectionVM.IBardPath = backupData.RemotePath;
                }

                if (backupData.ServerName != null)
                {
                    vmContainer.ConnectionVM.ServersList.Add(backupData.ServerName.ToUpper());
                }

                if (backupData.Database != null)
                {
                    foreach (var entry in backupData.Database)
                    {
                        vmContainer.DatabasesVm.SelectedDB.Add(new DatabaseEntry(entry));
                    }
                }

                Wizard.VmsContainer = vmContainer;

                Wizard.OpenDialog();
            });
        }
    }
}
