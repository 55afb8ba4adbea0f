/*
 * Manages the client's list of schedules. OnOpen loads descriptors from the injected IScheduler
 * and OnClose clears them, so the list-based members only work in between. Add and Set validate a
 * Schedule twice before persisting: once per trigger through ContraintsCheckVisitor and once as a
 * descriptor against the current list. Remove deletes a schedule and moves every SQL Server backup
 * task that referred to it onto other schedule ids. The SQL Server and all-schedule views share
 * one list, while the database view is a copy with an extra inherited entry.
 */
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.TaskScheduler;
using IBardCoreStructure.TaskScheduler.Enums;
using iBardWpfClient.ViewModels;
using Language;
using Unity;
using ServiceClientCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace iBardWpfClient.Services
{
    /// <summary>
    /// Thrown by ContraintsCheckVisitor when a trigger fails the checks below.
    /// </summary>
    public class ConstraintsNotSatisfiedException : ArgumentException
    {
        public ConstraintsNotSatisfiedException(string message) : base(message) {}
    }

    public class SchedulesService : ProfilesService
    {
        /// <summary>
        /// Only weekly and monthly-by-date triggers are checked; daily, idle and monthly-by-weekday
        /// triggers always pass.
        /// </summary>
        public class ContraintsCheckVisitor : ITriggerVisitor
        {
            #region ITriggerVisitor Members

            public void Visit(DailyTrigger trigger) {}

            public void Visit(WeeklyTrigger trigger)
            {
                if (trigger.WeekDays == DaysOfTheWeek.None)
                {
                    throw new ConstraintsNotSatisfiedException(Resource.NoDayOfTheWeekSelectedInTrigger);
                }
            }

            public void Visit(OnIdleTrigger trigger) {}

            public void Visit(MonthlyTrigger trigger)
            {
                bool dayOfMonthSelected = false;
                // ORs every flag, so one selected day is enough: flags false, true, false give
                // true, while all false or an empty collection throws.
                foreach (bool element in trigger.DaysOfMonth)
                {
                    dayOfMonthSelected |= element;
                }
                if (!dayOfMonthSelected)
                {
                    throw new ConstraintsNotSatisfiedException(Resource.NoDayOfTheMonthSelectedInTrigger);
                }
            }

            public void Visit(MonthlyDaysOfWeekTrigger trigger) {}

            #endregion
        }

        private IScheduler _scheduleFacade;
        private ISQLServerBackupFeature _sqlBackupFeature;

        [InjectionMethodAttribute]
        public void Inject(IServiceFacade serviceFacade)
        {
            _sqlBackupFeature = serviceFacade.SQLServerBackup;
            _scheduleFacade = serviceFacade.ScheduleFacade;
            MaxSchedulesAmount = serviceFacade.AvailableFeatures.MaxScheduleAmount;
        }

        public int MaxSchedulesAmount { get; private set; }

        #region Properties

        public IList<IScheduleDescriptor> FilesScheduleDatas { get; private set; }

        /// <summary>
        /// Returns the same list instance as FilesScheduleDatas, so a change made through either is
        /// seen by both.
        /// </summary>
        public IList<IScheduleDescriptor> SQLServersScheduleDatas
        {
            get { return FilesScheduleDatas; } }

        public IList<IScheduleDescriptor> DatabasesScheduleDatas
        {
            get
            {
                // ToList copies, so adding the inherited entry never changes FilesScheduleDatas;
                // that entry's first constructor argument is 0, the value Remove writes into
                // database tasks whose schedule is deleted.
                IList<IScheduleDescriptor> currentValue = FilesScheduleDatas.ToList();
                IScheduleDescriptor inheritedScheduleFake = new ScheduleDescriptor(0, ScheduleType.EmptyScheduleType,
                    Resource.SQLServerInheritedScheduleName);
                currentValue.Add(inheritedScheduleFake);
                return currentValue;
            }
        }

        public IList<IScheduleDescriptor> AllSchedules
        {
            get { return FilesScheduleDatas; }
            set { FilesScheduleDatas = value; }
        }
        #endregion

        protected override void OnOpen()
        {
            // Built as a new List so that Add, Set and Remove can edit it locally.
            FilesScheduleDatas = new List<IScheduleDescriptor>(_scheduleFacade.GetSchedulesDescriptors());
        }

        protected override void OnClose()
        {
            FilesScheduleDatas = null;
        }

        #region Methods

        public Schedule CreateNewSchedule()
        {
            // Time of day is cut to whole seconds; a call at 14:05:37.8 gives a begin time of
            // 14:05:37.
            var triggerTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            // A 15-minute repetition over 24 hours is preset but disabled.
            var repeatInterval = new RepeatInterval
                                     {
                                         Enabled = false,
                                         RepeatSpan = new TimeSpan(0, 15, 0),
                                         DurationSpan = new TimeSpan(0, 24, 0, 0)
                                     };

            var newTrigger = new DailyTrigger
                                 {
                                     BeginTime = triggerTime,
                                     RepeatInterval = repeatInterval,
                                     DaysInterval = 1
                                 };

            var schedule = new Schedule {Name = ""};
            schedule.Triggers.Add(newTrigger);
            return schedule;
        }

        public IScheduleDescriptor Add(Schedule schedule)
        {
            // Trigger rules are checked first, then the name rules on a temporary descriptor;
            // either failure throws before anything is persisted.
            ContraintsCheck(schedule);

            var tempscheduledescriptor = new ScheduleDescriptor(schedule);
            ContraintsCheck(tempscheduledescriptor);

            _scheduleFacade.Persist(schedule);

            // The stored descriptor is read back from the scheduler by name instead of reusing the
            // temporary one; First throws if no descriptor with that name is returned.
            IScheduleDescriptor scheduleDescriptor =
                _scheduleFacade.GetSchedulesDescriptors().First(sd=>sd.Name == schedule.Name);
            FilesScheduleDatas.Add(scheduleDescriptor);
            return scheduleDescriptor;
        }

        public void Remove(IScheduleDescriptor scheduleDescriptor)
        {
            // After deleting, each server task that used this schedule for backup or update gets
            // DBBackupScheduleData.DefaultId in that slot, and its databases using it get 0; a
            // task with ScheduleId 5 and UpdateScheduleId 7 keeps 7 when schedule 5 is removed.
            _scheduleFacade.Delete(scheduleDescriptor.ProfileId, scheduleDescriptor.Name);

            foreach (IDatabaseServerTask mySqlServerTask in
                _sqlBackupFeature.BackupConfiguration.GetAllServerTasks().Where(
                    st => (st.ScheduleId == scheduleDescriptor.ProfileId) || (st.UpdateScheduleId == scheduleDescriptor.ProfileId)))
            {
                if (mySqlServerTask.ScheduleId == scheduleDescriptor.ProfileId)
                     mySqlServerTask.ScheduleId = IBard.SQLServerDatabaseBackup.BackupConfiguration.DBBackupScheduleData.DefaultId;

                if (mySqlServerTask.UpdateScheduleId == scheduleDescriptor.ProfileId)
                    mySqlServerTask.UpdateScheduleId = IBard.SQLServerDatabaseBackup.BackupConfiguration.DBBackupScheduleData.DefaultId;

                _sqlBackupFeature.BackupConfiguration.UpdateServerBackupTask(mySqlServerTask);

                // Databases are visited only on servers whose own task referenced the removed
                // schedule.
                foreach (IDatabaseBackupTask dbTask
                    in _sqlBackupFeature.BackupConfiguration.GetAllTasksFromServer(mySqlServerTask.Server).Where(dbTask => dbTask.ScheduleId == scheduleDescriptor.ProfileId))
                {
                    dbTask.ScheduleId = 0;
                    _sqlBackupFeature.BackupConfiguration.UpdateTaskData(dbTask);
                }
            }

            FilesScheduleDatas.Remove(scheduleDescriptor);
        }

        public IScheduleDescriptor Set(IScheduleDescriptor oldItem, Schedule newItem)
        {
            ContraintsCheck(newItem);

            IScheduleDescriptor newScheduleDesc = new ScheduleDescriptor(newItem);
            ContraintsCheck(newScheduleDesc);

            // The index is taken before persisting so the new descriptor replaces the old one at
            // the same position.
            int index = FilesScheduleDatas.IndexOf(oldItem);
            _scheduleFacade.Persist(newItem);
            FilesScheduleDatas[index] = newScheduleDesc;

            return newScheduleDesc;
        }

        public Schedule Get(IScheduleDescriptor scheduleDescriptor)
        {
            Schedule schedule = _scheduleFacade.GetSchedule(scheduleDescriptor.ProfileId);
            return schedule;
        }

        /// <summary>
        /// Name rules go to the inherited ConstraintsCheck together with the current list and the
        /// two schedule-name messages.
        /// </summary>
        public void ContraintsCheck(IScheduleDescriptor scheduleDescriptor)
        {
            ConstraintsCheck(scheduleDescriptor, FilesScheduleDatas, Resource.ScheduleNameCannotBeNull,
                             Resource.ScheduleNameAlreadyExists);
        }

        /// <summary>
        /// Each trigger accepts the visitor, which throws ConstraintsNotSatisfiedException at the
        /// first trigger that fails.
        /// </summary>
        public void ContraintsCheck(Schedule schedule)
        {
            var triggerContraintsCheckVisitor = new ContraintsCheckVisitor();
            foreach (Trigger trigger in schedule.Triggers)
            {
                trigger.Accept(triggerContraintsCheckVisitor);
            }
        }

        #endregion Methods
    }
}
