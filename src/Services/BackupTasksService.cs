/*
 * Gives the client a view of backup tasks (database backups, file synchronization roots and file
 * backups) and routes edits, removals and immediate runs to the service facade. Injection takes
 * its dependencies from one facade and hands them to three visitors; each task's Accept call
 * dispatches to the visitor for updating, rescheduling or running it. Task-progress and schedule
 * notifications from the facade arrive through MarshaledOperation and are re-raised as this
 * service's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using ServiceClientCommon;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Common.Visitors;
using iBardWpfClient.Services.General;
using iBardWpfClient.ViewModels.Items.Tasks;
using Utils;

namespace iBardWpfClient.Services
{
    public class BackupTasksService : ServiceBase
    {
        private readonly ThreadSafeEventWrapper<TasksInProgressChangedEventArgs> _tasksInProgressChangedEvent =
            new ThreadSafeEventWrapper<TasksInProgressChangedEventArgs>();

        private readonly ThreadSafeEventWrapper<EventArgs> _scheduleChanged = new ThreadSafeEventWrapper<EventArgs>();

        private ISynchronizationDatabase _synchronizationDatabase;

        private IServiceFacade _serviceFacade;

        private UpdateTaskVisitor _updateTaskVisitor;
        private UpdateScheduleTaskVisitor _updateScheduleTaskVisitor;
        private BackupNowTaskVisitor _backupNowTaskVisitor;

        private IScheduler _scheduler;

        /// <summary>
        /// Unity calls this after construction; members that read the fields set here would
        /// dereference null if used before it runs.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade)
        {
            _synchronizationDatabase = serviceFacade.SynchronizationDatabase;
            SQLServerBackup = serviceFacade.SQLServerBackup;

            _serviceFacade = serviceFacade;
            _scheduler = serviceFacade.ScheduleFacade;

            // Each visitor gets only the services its work needs: updating uses the backup
            // feature, the synchronization database and the facade; rescheduling uses the
            // scheduler; running now uses the backup feature and background synchronization.
            _updateTaskVisitor = new UpdateTaskVisitor();
            _updateScheduleTaskVisitor = new UpdateScheduleTaskVisitor();
            _backupNowTaskVisitor = new BackupNowTaskVisitor();
            _updateTaskVisitor.SQLServerBackupFeature = SQLServerBackup;
            _updateTaskVisitor.SynchronizationDatabase = _synchronizationDatabase;
            _updateTaskVisitor.ServiceFacade = serviceFacade;
            _updateScheduleTaskVisitor.Scheduler = _scheduler;
            _backupNowTaskVisitor.SqlBackupFeature = SQLServerBackup;
            _backupNowTaskVisitor.BackgroudSynchronization = serviceFacade.BackgroundSynchronization;

            // Handlers are attached through a MarshalByRefObject, so a facade across a remoting
            // boundary calls back to this instance through a proxy; a new wrapper is created for
            // each subscription.
            serviceFacade.TaskManagementFacade.TasksInProgressChanged +=
                new MarshaledOperation(this).serviceFacade_TasksInProgressChanged;

            serviceFacade.ScheduleFacade.ScheduleChanged +=
                new MarshaledOperation(this).ScheduleFacade_ScheduleChanged;
        }

        public event EventHandler<EventArgs> ScheduleChanged
        {
            add { _scheduleChanged.AddHandler(value); }
            remove { _scheduleChanged.RemoveHandler(value); }
        }

        public event EventHandler<TasksInProgressChangedEventArgs> TasksInProgressChanged
        {
            add { _tasksInProgressChangedEvent.AddHandler(value); }
            remove { _tasksInProgressChangedEvent.RemoveHandler(value); }
        }

        /* SQL DB BACKUP LOGIC */

        public bool IsDBBackupEnabled
        {
            // False both when injection left no backup feature and when the feature is disabled.
            get { return SQLServerBackup != null && SQLServerBackup.Enabled; }
        }

        public ISQLServerBackupFeature SQLServerBackup { private set; get; }

        public ICollection<IDatabaseBackupTask> DatabaseBackupTasks
        {
            get
            {
                // When the feature is disabled, a new empty list is returned instead of querying
                // the configuration.
                return SQLServerBackup.Enabled ? SQLServerBackup.BackupConfiguration.GetAllTasks() : new List<IDatabaseBackupTask>();
            }
            set
            {
            }
        }


        /* FILES AND DIRECTORIES SYNCHRONIZATION */

        public ICollection<ISynchronizationRoot> FilesSynchronizationTasks
        {
            get
            {
                return _synchronizationDatabase.GetRootElements();
            }
        }

        /* FILES AND DIRECTORIES SYNCHRONIZATION + BACKUP */

        public ICollection<ISynchronizationRoot> FilesBackupTasks
        {
            get
            {
                // Only one-way roots count as backups; roots with TwoWaySync set are excluded, and
                // the result is a new list.
                return _synchronizationDatabase.GetRootElements().Where(r => !r.TwoWaySync).ToList();
            }
            set
            {
            }
        }

        /* BACKUP */

        public bool RemoveTasks(List<TaskBaseVM> tasks)
        {
            // Removal works on the underlying backup tasks, passed along with the current GUI
            // context; the method always returns true.
            List<IBackupTask> iBardTasks = tasks.Select(task => task.BackupTask).ToList();
            _serviceFacade.TaskManagementFacade.RemoveBackupTasks(iBardTasks, WpfGuiProvider.CurrentContext);
            return true;
        }

        public bool UpdateTask(TaskBaseVM task)
        {
            // A null task is treated as nothing to update and reports success; otherwise the
            // visitor's result is returned.
            return (task == null)|| task.BackupTask.Accept(_updateTaskVisitor);
        }

        public bool BackupNow(TaskBaseVM task)
        {
            if (task != null)
            {
                // A SQL Server task view model acts as a group: each child task is started, and
                // the call returns true without checking the children's results.
                var collection = task as TaskSQLServerVM;
                if (collection != null)
                {
                    foreach (TaskBaseVM item in collection.Items)
                    {
                        item.BackupTask.Accept(_backupNowTaskVisitor);
                    }
                    return true;
                }
                return task.BackupTask.Accept(_backupNowTaskVisitor);
            }
            return true;
        }

        public bool UpdateScheduleTask(TaskBaseVM task)
        {
            return (task == null) || task.BackupTask.Accept(_updateScheduleTaskVisitor);
        }

        public DateTime GetScheduleNextRuntime(long id)
        {
            return _serviceFacade.ScheduleFacade.GetScheduleNextRuntime(id);
        }

        public DateTime GetDatabaseBackupMostRecentRunTime(long id)
        {
            // Returns the latest creation time among the logs, or DateTime.MinValue when there are
            // none; e.g. logs from 10:00 and 12:00 give 12:00.
            IList<IBackupLog> iBackupLogs = _serviceFacade.UserActionsFacade.GetDatabaseBackupLogs(id);
            DateTime dateTime = DateTime.MinValue;
            foreach (IBackupLog iBackupLog in iBackupLogs)
            {
                if (iBackupLog.BackupCreationTime > dateTime)
                {
                    dateTime = iBackupLog.BackupCreationTime;
                }
            }
            return dateTime;
        }

        public DateTime GetFileBackupMostRecentRunTime(long id)
        {
            // Same scan as for database backups, over the file backup logs.
            IList<IBackupLog> iBackupLogs = _serviceFacade.UserActionsFacade.GetFileBackupsLogs(id);
            DateTime dateTime = DateTime.MinValue;
            foreach (IBackupLog iBackupLog in iBackupLogs)
            {
                if (iBackupLog.BackupCreationTime > dateTime)
                {
                    dateTime = iBackupLog.BackupCreationTime;
                }
            }
            return dateTime;
        }

        public void OnTasksInProgressChanged(TasksInProgressChangedEventArgs e)
        {
            _tasksInProgressChangedEvent.Raise(this, e);
        }

        public void ScheduleFacade_ScheduleChanged(EventArgs e)
        {
            OnScheduleChanged(e);
        }

        private void OnScheduleChanged(EventArgs e)
        {
            // Subscribers receive null event args rather than the incoming e, so handlers must not
            // read them.
            _scheduleChanged.Raise(this, null);
        }
    }

    /// <summary>
    /// Forwards facade callbacks to the service, whose own events are raised from here.
    /// </summary>
    public class MarshaledOperation : MarshalByRefObject
    {
        private readonly BackupTasksService _eventToRun;

        public MarshaledOperation(BackupTasksService eventToRun)
        {
            _eventToRun = eventToRun;
        }

        public void serviceFacade_TasksInProgressChanged(object sender, TasksInProgressChangedEventArgs e)
        {
            _eventToRun.OnTasksInProgressChanged(e);
        }

        public void ScheduleFacade_ScheduleChanged(object sender, EventArgs e)
        {
            _eventToRun.ScheduleFacade_ScheduleChanged(e);
        }
    }
}
