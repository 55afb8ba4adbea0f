/*
 * Wraps the scheduler's trigger objects for the editor. Create uses a visitor to choose the
 * subclass for each trigger kind. Every setter goes through Change, which writes into the wrapped
 * trigger, then raises the property name and TriggerPropertyChanged. Description is not rebuilt by
 * Change; it changes only when RefreshDescription is called. The base constructor ensures
 * RepeatInterval exists, so the repeat properties never meet a null interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.ViewModels.General;
using IBardCoreStructure.TaskScheduler;
using IBardCoreStructure.TaskScheduler.Enums;
using Language;

namespace iBardWpfClient.ViewModels.Items.TaskScheduler
{
    /// <summary>
    /// View model of one trigger of a schedule. Every change is written straight to the wrapped
    /// trigger and raises TriggerPropertyChanged.
    /// </summary>
    public abstract class TriggerVM : BaseViewModel
    {
        private string _description;

        protected TriggerVM(Trigger trigger)
        {
            Trigger = trigger;
            // This writes a new interval into the wrapped trigger itself, not only into the view
            // model.
            if (Trigger.RepeatInterval == null)
                Trigger.RepeatInterval = new RepeatInterval();
            // This runs before the subclass constructor body, so Details may read only the wrapped
            // trigger; MonthlyTriggerVM's Details reads the trigger's array, not Days.
            RefreshDescription();
        }

        /// <summary>
        /// Raised after the property change; listeners that want a new Description call
        /// RefreshDescription.
        /// </summary>
        public event EventHandler<EventArgs> TriggerPropertyChanged;

        public Trigger Trigger { get; private set; }

        public abstract TriggerType Type { get; }

        public string Description
        {
            get { return _description; }
            private set { Set(() => Description, ref _description, value); }
        }

        /// <summary>
        /// The time of day at which the trigger starts.
        /// </summary>
        public TimeSpan BeginTime
        {
            get { return Trigger.BeginTime; }
            set { Change(() => Trigger.BeginTime = value, "BeginTime"); }
        }

        public bool IsRepeated
        {
            get { return Trigger.RepeatInterval.Enabled; }
            set { Change(() => Trigger.RepeatInterval.Enabled = value, "IsRepeated"); }
        }

        public TimeSpan RepeatSpan
        {
            get { return Trigger.RepeatInterval.RepeatSpan; }
            set { Change(() => Trigger.RepeatInterval.RepeatSpan = value, "RepeatSpan"); }
        }

        public TimeSpan DurationSpan
        {
            get { return Trigger.RepeatInterval.DurationSpan; }
            set { Change(() => Trigger.RepeatInterval.DurationSpan = value, "DurationSpan"); }
        }

        /// <summary>
        /// Writes the description of the trigger anew, for example "Weekly 14:05 (Monday, Friday)".
        /// </summary>
        public void RefreshDescription()
        {
            string details = Details;
            // The TimeSpan hh and mm give the hours and minutes; for example, Daily at 9:30 with
            // interval 2 gives "Daily 09:30 (2)". Empty details drop the parentheses, as for a
            // monthly trigger with no day set.
            Description = string.Format("{0} {1:hh\\:mm}{2}", Type, BeginTime, string.IsNullOrEmpty(details) ? "" : " (" + details + ")");
        }

        /// <summary>
        /// The view model of the trigger's kind; null for a kind that the editor does not show.
        /// </summary>
        public static TriggerVM Create(Trigger trigger)
        {
            var creator = new Creator();
            // Accept calls the Visit overload for the trigger's own class; Result stays null if
            // none is called.
            trigger.Accept(creator);
            return creator.Result;
        }

        protected abstract string Details { get; }

        protected void Change(Action apply, string propertyName)
        {
            // The value is applied first, so handlers of both notifications read the new value.
            apply();
            RaisePropertyChanged(propertyName);
            var handler = TriggerPropertyChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private class Creator : ITriggerVisitor
        {
            public TriggerVM Result { get; private set; }

            public void Visit(DailyTrigger trigger) { Result = new DailyTriggerVM(trigger); }
            public void Visit(WeeklyTrigger trigger) { Result = new WeeklyTriggerVM(trigger); }
            public void Visit(OnIdleTrigger trigger) { Result = new OnIdleTriggerVM(trigger); }
            public void Visit(MonthlyTrigger trigger) { Result = new MonthlyTriggerVM(trigger); }
            /// <summary>
            /// Null tells ScheduleVM to keep this trigger unchanged and hidden from the editor.
            /// </summary>
            public void Visit(MonthlyDaysOfWeekTrigger trigger) { Result = null; }
        }
    }

    public class DailyTriggerVM : TriggerVM
    {
        public DailyTriggerVM(DailyTrigger trigger)
            : base(trigger)
        {
        }

        public override TriggerType Type
        {
            get { return TriggerType.Daily; }
        }

        public int DaysInterval
        {
            get { return ((DailyTrigger)Trigger).DaysInterval; }
            // The cast holds because the constructor accepts only a DailyTrigger.
            set { Change(() => ((DailyTrigger)Trigger).DaysInterval = value, "DaysInterval"); }
        }

        protected override string Details
        {
            get { return DaysInterval.ToString(); }
        }

        /// <summary>
        /// A new trigger with the same values and a repeat interval of its own.
        /// </summary>
        public object Clone()
        {
            var repeat = Trigger.RepeatInterval;
            // The values are read through this view model, so the clone starts from the values as
            // currently edited.
            return new DailyTriggerVM(new DailyTrigger
            {
                BeginTime = BeginTime,
                DaysInterval = DaysInterval,
                RepeatInterval = new RepeatInterval { Enabled = repeat.Enabled, RepeatSpan = repeat.RepeatSpan, DurationSpan = repeat.DurationSpan }
            });
        }
    }

    public class WeeklyTriggerVM : TriggerVM
    {
        public WeeklyTriggerVM(WeeklyTrigger trigger)
            : base(trigger)
        {
        }

        public override TriggerType Type
        {
            get { return TriggerType.Weekly; }
        }

        public int WeeksInterval
        {
            get { return WeeklyTrigger.WeeksInterval; }
            set { Change(() => WeeklyTrigger.WeeksInterval = value, "WeeksInterval"); }
        }

        public bool IsMondayIncluded { get { return Has(DaysOfTheWeek.Monday); } set { Include(DaysOfTheWeek.Monday, value, "IsMondayIncluded"); } }
        public bool IsTuesdayIncluded { get { return Has(DaysOfTheWeek.Tuesday); } set { Include(DaysOfTheWeek.Tuesday, value, "IsTuesdayIncluded"); } }
        public bool IsWednesdayIncluded { get { return Has(DaysOfTheWeek.Wednesday); } set { Include(DaysOfTheWeek.Wednesday, value, "IsWednesdayIncluded"); } }
        public bool IsThursdayIncluded { get { return Has(DaysOfTheWeek.Thursday); } set { Include(DaysOfTheWeek.Thursday, value, "IsThursdayIncluded"); } }
        public bool IsFridayIncluded { get { return Has(DaysOfTheWeek.Friday); } set { Include(DaysOfTheWeek.Friday, value, "IsFridayIncluded"); } }
        public bool IsSaturdayIncluded { get { return Has(DaysOfTheWeek.Saturday); } set { Include(DaysOfTheWeek.Saturday, value, "IsSaturdayIncluded"); } }
        public bool IsSundayIncluded { get { return Has(DaysOfTheWeek.Sunday); } set { Include(DaysOfTheWeek.Sunday, value, "IsSundayIncluded"); } }

        protected override string Details
        {
            get { return WeeklyTrigger.WeekDays.ToString(); }
        }

        private WeeklyTrigger WeeklyTrigger
        {
            get { return (WeeklyTrigger)Trigger; }
        }

        protected override void InitValidation()
        {
            // The rule fails when no day bit is set in WeekDays.
            AddValidationRule("WeekDays", () => WeeklyTrigger.WeekDays == DaysOfTheWeek.None ? Resource.NoDayOfTheWeekSelectedInTrigger : null);
        }

        private bool Has(DaysOfTheWeek day)
        {
            // A nonzero AND means the day's bit is set in WeekDays.
            return (WeeklyTrigger.WeekDays & day) != 0;
        }

        private void Include(DaysOfTheWeek day, bool value, string propertyName)
        {
            // OR sets the bit and AND NOT clears it; for example, Monday|Friday with Friday
            // cleared leaves Monday.
            Change(() => WeeklyTrigger.WeekDays = value ? WeeklyTrigger.WeekDays | day : WeeklyTrigger.WeekDays & ~day, propertyName);
        }
    }

    public class MonthlyTriggerVM : TriggerVM
    {
        public MonthlyTriggerVM(MonthlyTrigger trigger)
            : base(trigger)
        {
            // One MonthDay is made per array element, after the base constructor; Days keeps the
            // array length seen at construction.
            Days = Enumerable.Range(0, DaysOfMonth.Length).Select(index => new MonthDay(this, index)).ToList();
        }

        public override TriggerType Type
        {
            get { return TriggerType.Monthly; }
        }

        /// <summary>
        /// The days on which the trigger starts; index 0 is the first day of the month.
        /// </summary>
        public bool[] DaysOfMonth
        {
            get { return ((MonthlyTrigger)Trigger).DaysOfMonth; }
        }

        /// <summary>
        /// The days of the month as the view lists them.
        /// </summary>
        public IList<MonthDay> Days { get; private set; }

        protected override string Details
        {
            // Numbers start at 1, so set elements 0 and 14 give "1, 15".
            get { return string.Join(", ", Enumerable.Range(1, DaysOfMonth.Length).Where(day => DaysOfMonth[day - 1])); }
        }

        protected override void InitValidation()
        {
            // The rule passes as soon as any day is set.
            AddValidationRule("DaysOfMonth", () => DaysOfMonth.Any(day => day) ? null : Resource.NoDayOfTheMonthSelectedInTrigger);
        }

        public class MonthDay
        {
            private readonly MonthlyTriggerVM _owner;
            private readonly int _index;

            public MonthDay(MonthlyTriggerVM owner, int index)
            {
                _owner = owner;
                _index = index;
            }

            public int Number
            {
                get { return _index + 1; }
            }

            public bool IsSelected
            {
                get { return _owner.DaysOfMonth[_index]; }
                // The change goes straight into the trigger's array through the owner's Change,
                // and raises "DaysOfMonth", the name the owner's validation rule uses.
                set { _owner.Change(() => _owner.DaysOfMonth[_index] = value, "DaysOfMonth"); }
            }
        }
    }

    public class OnIdleTriggerVM : TriggerVM
    {
        public OnIdleTriggerVM(OnIdleTrigger trigger)
            : base(trigger)
        {
        }

        public override TriggerType Type
        {
            get { return TriggerType.OnIdle; }
        }

        /// <summary>
        /// Minutes of idle time after which the trigger starts.
        /// </summary>
        public int IdleTime
        {
            get { return ((OnIdleTrigger)Trigger).IdleTime; }
            set { Change(() => ((OnIdleTrigger)Trigger).IdleTime = value, "IdleTime"); }
        }

        protected override string Details
        {
            // The idle minutes as a plain number, for example "10".
            get { return IdleTime.ToString(); }
        }
    }
}
