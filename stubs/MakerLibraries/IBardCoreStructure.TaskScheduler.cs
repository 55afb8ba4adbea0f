// Stand-in for the maker's task scheduler (IBardCoreStructure.TaskScheduler): schedules, triggers and the scheduler facade.
using System;
using System.Collections.Generic;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using IBardCoreStructure.TaskScheduler.Enums;

namespace IBardCoreStructure.TaskScheduler
{
    /// <summary>Repeats a trigger every RepeatSpan for DurationSpan after each start.</summary>
    [Serializable]
    public class RepeatInterval
    {
        public bool Enabled { get; set; }
        public TimeSpan RepeatSpan { get; set; }
        public TimeSpan DurationSpan { get; set; }
    }

    [Serializable]
    public abstract class Trigger
    {
        public long Id { get; set; }

        /// <summary>The time of day at which the trigger starts.</summary>
        public TimeSpan BeginTime { get; set; }

        public RepeatInterval RepeatInterval { get; set; }

        public abstract void Accept(ITriggerVisitor visitor);
    }

    [Serializable]
    public class DailyTrigger : Trigger
    {
        public int DaysInterval { get; set; }

        public override void Accept(ITriggerVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    public class WeeklyTrigger : Trigger
    {
        public int WeeksInterval { get; set; }
        public DaysOfTheWeek WeekDays { get; set; }

        public override void Accept(ITriggerVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    public class MonthlyTrigger : Trigger
    {
        private readonly bool[] _daysOfMonth = new bool[31];

        /// <summary>Index 0 is the first day of the month.</summary>
        public bool[] DaysOfMonth
        {
            get { return _daysOfMonth; }
        }

        public override void Accept(ITriggerVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    [Serializable]
    public class MonthlyDaysOfWeekTrigger : Trigger
    {
        public DaysOfTheWeek WeekDays { get; set; }

        public override void Accept(ITriggerVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>Starts when the computer has been idle for IdleTime minutes.</summary>
    [Serializable]
    public class OnIdleTrigger : Trigger
    {
        public int IdleTime { get; set; }

        public override void Accept(ITriggerVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    public interface ITriggerVisitor
    {
        void Visit(DailyTrigger trigger);
        void Visit(WeeklyTrigger trigger);
        void Visit(OnIdleTrigger trigger);
        void Visit(MonthlyTrigger trigger);
        void Visit(MonthlyDaysOfWeekTrigger trigger);
    }

    [Serializable]
    public class Schedule
    {
        private readonly List<Trigger> _triggers = new List<Trigger>();

        public long Id { get; set; }
        public string Name { get; set; }

        /// <summary>The account's default schedule.</summary>
        public bool IsDefault { get; set; }

        public IList<Trigger> Triggers
        {
            get { return _triggers; }
        }
    }

    public interface IScheduler
    {
        event EventHandler ScheduleChanged;

        IList<IScheduleDescriptor> GetSchedulesDescriptors();
        Schedule GetSchedule(long scheduleId);
        DateTime GetScheduleNextRuntime(long scheduleId);

        /// <summary>Stores a new schedule (Id 0) or the changes of an existing one.</summary>
        void Persist(Schedule schedule);

        void Delete(long scheduleId, string name);

        /// <summary>Makes the task run by the schedule (by its server's when the id is 0, by none when null).</summary>
        void UpdateTaskSchedule(IBackupTask task, long? scheduleId);

        /// <summary>Runs now what the trigger would start: synchronizations and database backups.</summary>
        void RunTrigger(long triggerId, ISynchronizationManager synchronizationManager, ISQLServerBackupFeature sqlServerBackup);
    }
}
