using System;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Items.Tasks;

namespace iBardWpfClient.ViewModels.Items.ListView
{
    /// <summary>
    /// A row of the task list that stands for a task: its schedule, last and next run, and the
    /// calls that send changes of the task to the service (UpdateTask, UpdateScheduleTask).
    /// </summary>
    public abstract class TaskLeaf : TaskBaseVM
    {
        /// <summary>
        /// The task's schedule, kept by the rows that have one.
        /// </summary>
        protected IScheduleDescriptor scheduleDescriptor;

        private BackupTasksService _backupTasksService;

        protected TaskLeaf(IBackupTask backupTask)
            : base(backupTask)
        {
        }

        protected TaskLeaf(string taskName)
            : base(null)
        {
            Name = taskName;
        }

        /// <summary>
        /// The registered service unless one is given.
        /// </summary>
        public BackupTasksService BackupTasksService
        {
            get { return _backupTasksService ?? (_backupTasksService = ModelContainer.Resolve<BackupTasksService>()); }
            set { _backupTasksService = value; }
        }

        public virtual IScheduleDescriptor CurrentSchedule
        {
            get { return scheduleDescriptor; }
            set { scheduleDescriptor = value; }
        }

        /// <summary>
        /// DateTime.MinValue when the task has not run yet.
        /// </summary>
        public virtual DateTime MostRecentRunTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// The next run of the task's schedule; DateTime.MinValue for a task without one.
        /// </summary>
        public virtual DateTime NextRunTime
        {
            get { return CurrentSchedule == null ? DateTime.MinValue : BackupTasksService.GetScheduleNextRuntime(CurrentSchedule.ProfileId); }
        }

        /// <summary>
        /// Backs the task up now.
        /// </summary>
        public void BackupNow()
        {
            BackupTasksService.BackupNow(this);
        }

        protected void UpdateTask()
        {
            BackupTasksService.UpdateTask(this);
        }

        protected void UpdateScheduleTask()
        {
            BackupTasksService.UpdateScheduleTask(this);
        }
    }
}
