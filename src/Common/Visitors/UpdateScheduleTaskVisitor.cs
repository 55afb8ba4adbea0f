using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.TaskScheduler;

namespace iBardWpfClient.Common.Visitors
{
    /// <summary>
    /// Hands the schedule that a task now has to the scheduler, so that the task runs by it.
    /// </summary>
    public class UpdateScheduleTaskVisitor : BackupTaskVisitor
    {
        /// <summary>
        /// Must be assigned before any Visit call.
        /// </summary>
        public IScheduler Scheduler { private get; set; }

        public bool Visit(ISynchronizationRoot task)
        {
            Scheduler.UpdateTaskSchedule(task, task.ScheduleID);
            return true;
        }

        /// <summary>
        /// A schedule id of 0 means that the database runs by the schedule of its server.
        /// </summary>
        public bool Visit(IDatabaseBackupTask task)
        {
            Scheduler.UpdateTaskSchedule(task, task.ScheduleId);
            return true;
        }

        public bool Visit(IDatabaseServerTask task)
        {
            Scheduler.UpdateTaskSchedule(task, task.ScheduleId);
            return true;
        }
    }
}
