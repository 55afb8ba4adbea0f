/*
 * Presents a database backup task in the task list, adding schedule selection, a properties
 * dialog, SQL restore and an immediate backup to the notifications base. The constructor takes the
 * server and database from the task and picks its schedule from the given list. Assigning
 * CurrentSchedule, there or later, writes the schedule's profile id back into the task and calls
 * UpdateScheduleTask. Run times are read from BackupTasksService on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Common.Helpers;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Modals.Actions;
using Utils.Helpers;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
    public class TaskDbVM : TaskNotificationsVM
    {
        private bool _showOptions;
        private string _serverItemFriendlyIndex;

        private readonly string _server;
        private readonly string _database;
        private readonly string _login;
        private readonly IList<IScheduleDescriptor> _dbSchedules;

        public TaskDbVM(IBackupTask task, IList<IScheduleDescriptor> dbSchedules, string login, BackupNotificationsVM backupNotificationsVM, BackupNotificationsService notificationsService)
            : base(task, notificationsService, backupNotificationsVM)
        {
            var dbBackupTask = task as IDatabaseBackupTask;
            // Only database backup tasks are accepted; any other task type throws before any field
            // is set.
            if (dbBackupTask == null) throw new ArgumentException("task");
            _server = dbBackupTask.Server;
            _database = dbBackupTask.DatabaseName;
            _dbSchedules = dbSchedules;
            _login = login;
            // First throws if no schedule in the list has the task's schedule id; the assignment
            // runs UpdateSchedule.
            CurrentSchedule = dbSchedules.First(x => x.ProfileId == dbBackupTask.ScheduleId);

            Type = Language.Resource.CTP_TaskTypeDatabase;
        }

        #region ShowDetailedInfoCommand

        private ICommand _showDetailedInfoCommand;
        public ICommand ShowDetailedInfoCommand
        {
            get
            {
                return this.LazyInit(ref _showDetailedInfoCommand, () => new RelayCommand(() =>
                    {
                        var vm = Infrastructure.VMContainer.Resolve<PropertiesVM>();
                        vm.OpenDialog(BackupTask, _dbSchedules, CurrentSchedule);
                        if (vm.DialogResult != null && vm.DialogResult.Value)
                        {
                            // The schedule is reassigned only when the dialog returned a different
                            // instance, so an unchanged choice does not rewrite the task or call
                            // UpdateScheduleTask.
                            if (CurrentSchedule != vm.CurrentSchedule)
                                CurrentSchedule = vm.CurrentSchedule;
                            IsCompressed = vm.IsCompressed;
                        }
                    }
               ));
            }
        }

        #endregion

        #region RestoreCommand

        private ICommand _restoreCommand;
        public ICommand RestoreCommand
        {
            get
            {
                return this.LazyInit(ref _restoreCommand, () => new RelayCommand(() =>
                    {
                        // Opens SQL recovery for this machine's SID, the task's server and
                        // database, and the login given at construction.
                        AppStarter.ShowSQLRecovery(WindowsPrincipalHelper.MachineSid, _server, _database, _login);
                    }
               ));
            }
        }

        #endregion

        #region BackupNowCommand

        private ICommand _backupNowCommand;

        public ICommand BackupNowCommand
        {
            get
            {
                return this.LazyInit(ref _backupNowCommand, () => new RelayCommand(BackupNow));
            }
        }

        #endregion


        public override IScheduleDescriptor CurrentSchedule
        {
            get { return scheduleDescriptor; }
            set { scheduleDescriptor = value;
                UpdateSchedule();
            }
        }

        public override DateTime MostRecentRunTime
        {
            get
            {
                var backupInfoId = ((IDatabaseBackupTask) BackupTask).BackupInfoIdOnServer.Value;
                return BackupTasksService.GetDatabaseBackupMostRecentRunTime(backupInfoId);
            }
        }

        public override DateTime NextRunTime
        {
            get
            {
                // A profile id of 0 means the server-level task's schedule applies: the
                // configuration entry for this server supplies the schedule id whose next run is
                // returned.
                if (CurrentSchedule.ProfileId != 0)
                {
                    return BackupTasksService.GetScheduleNextRuntime(CurrentSchedule.ProfileId);
                }

                var serverTask = BackupTasksService.SQLServerBackup.BackupConfiguration.GetServerTask(_server);
                long scheduleId = serverTask.ScheduleId;
                return BackupTasksService.GetScheduleNextRuntime(scheduleId);
            }
        }

        public override string UserFriendlyItemIndex
        {
            // A null prefix adds nothing in string concatenation, so the index falls back to the
            // base value.
            get { return _serverItemFriendlyIndex + base.UserFriendlyItemIndex; }
        }

        public string ServerItemFriendlyIndex
        {
            set { _serverItemFriendlyIndex = value; }
        }

        public bool ShowOptions { 
            get
            {
                return _showOptions ;
            }
            set {
                // The return of Set is ignored, so assigning true calls OnExpanded every time,
                // even when options were already shown.
                Set(() => ShowOptions, ref _showOptions, value);
                if (value)
                    OnExpanded();
            }
        }

        protected override void Expand()
        {
            // Expand toggles, so expanding an item whose options are shown hides them.
            ShowOptions = !ShowOptions;

        }

        protected override void Collapse()
        {
            ShowOptions = false;
        }

        private void UpdateSchedule()
        {
            // Nothing is written while the task or the descriptor is null.
            if (BackupTask != null && scheduleDescriptor != null)
            {
               ((IDatabaseBackupTask)BackupTask).ScheduleId = scheduleDescriptor.ProfileId;
               UpdateScheduleTask();
            }
        }
    }
}
