// Stand-in for the background service: schedules, and running the tasks of a schedule or task now.
using System;
using System.Collections.Generic;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.TaskScheduler;
using IBardCoreStructure.TaskScheduler.Enums;

namespace StandInService
{
    public class Scheduler : UserFacadePart, IScheduler
    {
        public Scheduler(ServiceFacade owner) : base(owner) { }

        public event EventHandler ScheduleChanged;

        public IList<IScheduleDescriptor> GetSchedulesDescriptors()
        {
            lock (Account.Schedules)
            {
                return Account.Schedules.Select(schedule => Account.Describe(schedule)).ToList();
            }
        }

        public Schedule GetSchedule(long scheduleId)
        {
            lock (Account.Schedules)
            {
                return Account.Schedules.FirstOrDefault(schedule => schedule.Id == scheduleId);
            }
        }

        /// <summary>The next start of any trigger of the schedule; DateTime.MinValue when none has a time.</summary>
        public DateTime GetScheduleNextRuntime(long scheduleId)
        {
            Schedule schedule = GetSchedule(scheduleId);
            DateTime now = DateTime.Now;
            List<DateTime> starts = schedule == null ? new List<DateTime>()
                : schedule.Triggers.Select(trigger => NextStart(trigger, now)).Where(start => start.HasValue).Select(start => start.Value).ToList();
            return starts.Count == 0 ? DateTime.MinValue : starts.Min();
        }

        public void Persist(Schedule schedule)
        {
            lock (Account.Schedules)
            {
                if (schedule.Id == 0)
                {
                    schedule.Id = StandInService.Account.NextId();
                }
                foreach (Trigger trigger in schedule.Triggers.Where(trigger => trigger.Id == 0))
                {
                    trigger.Id = StandInService.Account.NextId();
                }
                Account.Schedules.RemoveAll(stored => stored.Id == schedule.Id);
                Account.Schedules.Add(schedule);
            }
            OnScheduleChanged();
        }

        public void Delete(long scheduleId, string name)
        {
            lock (Account.Schedules)
            {
                Account.Schedules.RemoveAll(schedule => schedule.Id == scheduleId);
            }
            OnScheduleChanged();
        }

        public void UpdateTaskSchedule(IBackupTask task, long? scheduleId)
        {
            var root = task as SyncRoot;
            if (root != null)
            {
                root.ScheduleID = scheduleId;
            }
            var database = task is IDatabaseBackupTask ? Account.FindDatabaseTask((IDatabaseBackupTask)task) : null;
            if (database != null)
            {
                database.ScheduleId = scheduleId ?? 0;
            }
            var server = task is IDatabaseServerTask ? Account.FindServerTask(((IDatabaseServerTask)task).Server) : null;
            if (server != null)
            {
                server.ScheduleId = scheduleId ?? 0;
            }
            OnScheduleChanged();
        }

        /// <summary>Runs the file tasks and the database tasks of the trigger's schedule.</summary>
        public void RunTrigger(long triggerId, ISynchronizationManager synchronizationManager, ISQLServerBackupFeature sqlServerBackup)
        {
            Schedule schedule;
            lock (Account.Schedules)
            {
                schedule = Account.Schedules.FirstOrDefault(s => s.Triggers.Any(trigger => trigger.Id == triggerId));
            }
            if (schedule == null)
            {
                throw new ArgumentException("No schedule has the trigger " + triggerId);
            }
            foreach (SyncRoot root in Account.Roots.Where(root => root.ScheduleID == schedule.Id).ToList())
            {
                synchronizationManager.SynchronizeNow(GuiProviderContext.InteractiveGui, root.LocalPath, SyncNowMode.NoMessageBox);
            }
            foreach (DatabaseTask task in Account.DatabaseTasks.Where(task => task.ScheduleId == schedule.Id).ToList())
            {
                sqlServerBackup.SynchronizeNow(task.Server, task.DatabaseName, null, GuiProviderContext.InteractiveGui);
            }
            Owner.Administrator.Report(string.Format("schedule {0} ({1}) ran by trigger {2}", schedule.Id, schedule.Name, triggerId));
        }

        private void OnScheduleChanged()
        {
            var handler = ScheduleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static DateTime? NextStart(Trigger trigger, DateTime now)
        {
            DateTime start = now.Date + trigger.BeginTime;
            for (int day = 0; day <= 62; day++, start = start.AddDays(1))
            {
                if (start > now && Starts(trigger, start))
                {
                    return start;
                }
            }
            return null;
        }

        private static bool Starts(Trigger trigger, DateTime day)
        {
            var daily = trigger as DailyTrigger;
            if (daily != null)
            {
                return (day.Date - DateTime.Today).Days % Math.Max(1, daily.DaysInterval) == 0;
            }
            var weekly = trigger as WeeklyTrigger;
            if (weekly != null)
            {
                return (weekly.WeekDays & DayFlag(day.DayOfWeek)) != 0;
            }
            var monthly = trigger as MonthlyTrigger;
            if (monthly != null)
            {
                return monthly.DaysOfMonth[day.Day - 1];
            }
            return false;
        }

        private static DaysOfTheWeek DayFlag(DayOfWeek day)
        {
            return day == DayOfWeek.Sunday ? DaysOfTheWeek.Sunday : (DaysOfTheWeek)(1 << ((int)day - 1));
        }
    }

    public partial class SynchronizationManager : UserFacadePart, ISynchronizationManager
    {
        public SynchronizationManager(ServiceFacade owner) : base(owner) { }

        public ICollection<ISynchronizationRoot> GetAllTasks()
        {
            return Account.Roots.Cast<ISynchronizationRoot>().ToList();
        }

        public void SynchronizeAllNow(GuiProviderContext context, SynchronizationType type, SyncNowMode mode)
        {
            foreach (SyncRoot root in Account.Roots.ToList())
            {
                Account.RunBackup(root);
            }
        }

        public void SynchronizeNow(GuiProviderContext context, IBardLocalPath localPath, SyncNowMode mode)
        {
            SyncRoot root = Account.Roots.FirstOrDefault(r => string.Equals(r.LocalPath.FullPath, localPath.FullPath, StringComparison.OrdinalIgnoreCase));
            if (root != null)
            {
                Account.RunBackup(root);
                Owner.Administrator.Report(string.Format("file task {0} ran: {1}", root.Id, root.LocalPath.FullPath));
            }
        }
    }

    public partial class SQLServerBackupFeature
    {
        /// <summary>Backs up the server's database now (all its databases when none is named).</summary>
        public void SynchronizeNow(string server, string databaseName, string localBackupFolder, GuiProviderContext context)
        {
            foreach (DatabaseTask task in Account.DatabaseTasks.Where(task => task.Server == server && (databaseName == null || task.DatabaseName == databaseName)).ToList())
            {
                Account.RunBackup(task);
                Owner.Administrator.Report(string.Format("database task {0} ran: {1}/{2}", task.Id, task.Server, task.DatabaseName));
            }
        }
    }
}
