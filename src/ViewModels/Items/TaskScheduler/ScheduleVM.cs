using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using IBardCoreStructure.TaskScheduler;
using Language;

namespace iBardWpfClient.ViewModels.Items.TaskScheduler
{
    /// <summary>
    /// View model of a schedule with its triggers; ToSchedule gives the schedule as edited.
    /// </summary>
    public class ScheduleVM : BaseViewModel
    {
        private readonly Schedule _schedule;
        private readonly List<Trigger> _hiddenTriggers;
        private string _name;

        public ScheduleVM(Schedule schedule)
        {
            _schedule = schedule;
            _name = schedule.Name;
            var triggers = schedule.Triggers.Select(trigger => new { Trigger = trigger, VM = TriggerVM.Create(trigger) }).ToList();
            Triggers = new TriggerVMsCollection(triggers.Where(t => t.VM != null).Select(t => t.VM));
            // Triggers of a kind that the editor does not show are kept as they are.
            _hiddenTriggers = triggers.Where(t => t.VM == null).Select(t => t.Trigger).ToList();
        }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        public TriggerVMsCollection Triggers { get; private set; }

        /// <summary>
        /// The schedule with the edited name and triggers; its id and default flag are those of
        /// the schedule given.
        /// </summary>
        public Schedule ToSchedule()
        {
            var schedule = new Schedule { Id = _schedule.Id, Name = Name, IsDefault = _schedule.IsDefault };
            foreach (Trigger trigger in Triggers.Select(trigger => trigger.Trigger).Concat(_hiddenTriggers))
                schedule.Triggers.Add(trigger);
            return schedule;
        }

        protected override void InitValidation()
        {
            AddValidationRule("Name", () => string.IsNullOrEmpty(Name) ? Resource.ScheduleNameCannotBeNull : null);
        }
    }
}
