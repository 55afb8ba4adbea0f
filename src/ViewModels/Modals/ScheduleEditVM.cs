using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using System.Windows.Input;
using iBardWpfClient.ViewModels.Helpers.Collections;
using IBardCoreStructure.TaskScheduler;

namespace iBardWpfClient.ViewModels.Modals
{
    /// <summary>
    /// View model for modal dialog with a schedule edition option.
    /// </summary>
    public class ScheduleEditVM : WindowViewModel
    {
        /// <summary>
        /// Indicates if the creation or edition operation will take place in this modal dialog.
        /// </summary>
        private bool _isNew;

        /// <summary>
        /// Schedule of the task edited in the modal dialog.
        /// </summary>
        private ScheduleVM _schedule;

        /// <summary>
        /// Trigger edited inside the editor.
        /// </summary>
        private TriggerVM _selectedTrigger;

        #region Commands

        /// <summary>
        /// Command which handles addition of the another trigger into the triggers list.
        /// </summary>
        public ICommand AddTriggerCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The template is cloned so each added trigger is its own instance; adding
                    // DailyTrigger itself would let two list entries share one object.
                    TriggerVM trigger = (TriggerVM)DailyTrigger.Clone();
                    _schedule.Triggers.Add(trigger);
                    SelectedTrigger = trigger;
                    // The new trigger is always appended, so its index is the last one, e.g. 2
                    // when the list grew from two to three triggers.
                    SelectedTriggerIndex = _schedule.Triggers.Count - 1;
                });
            }
        }

        /// <summary>
        /// Command which removes a trigger from the trigger list and selects the previous one.
        /// </summary>
        public ICommand RemoveTriggerCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // At least one trigger always stays in the schedule, so the command does
                    // nothing when only one is left.
                    if (_schedule.Triggers.Count <=1)
                        return;
                    // The trigger is captured before SelectedTrigger is reassigned below, since
                    // that assignment replaces it.
                    TriggerVM removableTrigger = SelectedTrigger;
                    // The previous trigger is selected, or the first one when the removed trigger
                    // was at index 0; e.g. removing index 2 selects index 1.
                    int newSelectedIndex = SelectedTriggerIndex - 1;
                    if (newSelectedIndex < 0)
                        newSelectedIndex = 0;
                    SelectedTriggerIndex = newSelectedIndex;
                    // The new selection is read from the list after the removal, so when index 0
                    // is removed, index 0 is the trigger that followed it.
                    _schedule.Triggers.Remove(removableTrigger);
                    SelectedTrigger = _schedule.Triggers[newSelectedIndex];
                }
                );
            }
        }

        /// <summary>
        /// Command which performs the confirmation of the modal dialog.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Errors are shown only from the first confirmation attempt onwards, so a
                    // freshly opened dialog shows no validation messages.
                    ErrorVisibility = true;
                    if (!_schedule.Validate())
                        return;
                    // Every trigger must pass its own validation as well as the schedule; the
                    // dialog stays open on the first failure.
                    if (_schedule.Triggers.Any(item => !item.Validate()))
                        return;
                    DialogResult = true;
                    Close();
                });
            }
        }

        /// <summary>
        /// Command which performs cancellation of the modal dialog.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                    Close();
                });
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the indicator of the creation or edition operation. Setting it to the true results in the addition operating
        /// is performed inside the modal dialog. Setting it to false results in the editing operating is performed inside the
        /// modal dialog.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this._isNew;
            }
            set
            {
                Set(() => IsNew, ref _isNew, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the schedule received from the schedule view model.
        /// </summary>
        public string Name
        {
            get { return _schedule.Name; }
            set
            {
                _schedule.Name = value;
                RaisePropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Gets or sets a schedule edited inside the modal dialog.
        /// </summary>
        public ScheduleVM Schedule
        {
            get
            {
                return _schedule;
            }
            set
            {
                // Set returns false when the same schedule is assigned again, and then nothing is
                // re-raised.
                if(this.Set(() => Schedule,ref _schedule, value))
                {
                    // SelectedTrigger is re-announced together with the new schedule's properties
                    // so the bindings read them again.
                    RaisePropertyChanged(() => this.SelectedTrigger);
                    _schedule.RaisePropertyChangeForEach();
                }
            }
        }

        /// <summary>
        /// Gets collection of the triggers of thr schedule edited inside the modal dialog.
        /// </summary>
        public TriggerVMsCollection Triggers
        {
            get { return _schedule.Triggers; }
        }

        /// <summary>
        /// Gets or sets a trigger being edited inside the modal dialog.
        /// </summary>
        public TriggerVM SelectedTrigger
        {
            get
            {
                return _selectedTrigger;
            }
            set
            {
                // The handler is unhooked from the old trigger before replacing it, so a trigger
                // that is no longer selected stops refreshing the description.
                if (_selectedTrigger != null)
                    _selectedTrigger.TriggerPropertyChanged -= new EventHandler<EventArgs>(EditedItem_TriggerPropertyChanged);
                _selectedTrigger = value;
                if(_selectedTrigger !=null)
                    _selectedTrigger.TriggerPropertyChanged += new EventHandler<EventArgs>(EditedItem_TriggerPropertyChanged);
                RaisePropertyChanged(() => this.SelectedTrigger);
            }
        }

        /// <summary>
        /// Gets or sets an index of the selected trigger.
        /// </summary>
        public int SelectedTriggerIndex { get; set; }

        /// <summary>
        /// Gets or sets type of the trigger being edited inside the modal dialog. Setting this property results in re-linking
        /// of the selected trigger in the modal dialog - the pointed instance of the TriggerVM is stored into the schedule, while
        /// the inner avaiable triggers are replaced.
        /// </summary>
        public TriggerType EditedTriggerType
        {
            get
            {
                return SelectedTrigger.Type;
            }
            set
            {
                // Changing the type swaps the trigger object: the current one leaves the list and
                // the template of the chosen type is appended at the end, so the edited trigger
                // moves to the last position.
                _schedule.Triggers.Remove(SelectedTrigger);
                // The selection is replaced before the add below, so the new template is what gets
                // stored in the schedule; new templates are then made, so none is stored twice.
                SetEditedTiggerBasedOnType(value);
                _schedule.Triggers.Add(this.SelectedTrigger);
                RefreshIntervals();
                RaisePropertyChanged(() => this.EditedTriggerType);
                RaisePropertyChanged(() => this.SelectedTrigger);
            }
        }

        #region Editing triggers

        /// <summary>
        /// Gets or sets the view model of the daily trigger being possibly edited inside the modal dialog.
        /// </summary>
        public DailyTriggerVM DailyTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the view model of the weekly trigger being possibly edited inside the modal dialog.
        /// </summary>
        public WeeklyTriggerVM WeeklyTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the view model of the on-idle trigger being possibly edited inside the modal dialog.
        /// </summary>
        public OnIdleTriggerVM OnIdleTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the view model of the monthlg trigger being possibly edited inside the modal dialog.
        /// </summary>
        public MonthlyTriggerVM MonthlyTrigger
        {
            get;
            set;
        }
        
        

        #endregion
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ScheduleEditVM class.
        /// </summary>
        public ScheduleEditVM()
        {
        }
        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs at the end of the execution of the OKCommand event.
        /// </summary>
        public event EndOKCommandExecuteEventHandler EndOKCommandExecute;

        /// <summary>
        /// Defines what method to call when an end of the execution of the OKCommand event occurs.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event data.</param>
        public delegate void EndOKCommandExecuteEventHandler(ScheduleEditVM sender, EventArgs args);

        #endregion Events

        #region Indexers

        /// <summary>
        /// Indexer used for the inherited view of the dialog.
        /// </summary>
        /// <param name="columnName">Validation procedure for this column name - the actual code responsible for the validation of the view
        /// needs to be specified inside the procedure.</param>
        /// <value>Error string if input data is not correct.</value>
        public override string this[string columnName]
        {
            get { return _schedule[columnName]; }
        }

        #endregion Indexers

        #region Methods

        /// <summary>
        /// Methods called when the modal dialog is instantiated.
        /// </summary>
        protected override void OnOpen()
        {
            // The defaults and the first selection are prepared by the background operation;
            // RefreshProperties is passed as the follow-up so bindings are refreshed with the
            // prepared values.
            this.PerformBackgroundBusyOperation(
                () =>
                {
                    RefreshIntervals();
                    // FirstOrDefault gives null for an empty schedule, and EditedTriggerType would
                    // then fail when read.
                    SelectedTrigger = Triggers.FirstOrDefault();
                },
                RefreshProperties);
        }

        /// <summary>
        /// Method perfoems a refresh of all properties relating to the current trigger and schedule settings.
        /// </summary>
        private void RefreshProperties()
        {
            RaisePropertyChanged(() => this.EditedTriggerType);
            RaisePropertyChanged(() => this.SelectedTrigger);
            RaisePropertyChanged(() => this.Schedule);
            RaisePropertyChanged(() => this.Triggers);
            RaisePropertyChanged(() => this.Name);
        }

        /// <summary>
        /// Prepares default interval System.TimeSpan structures used as the initializing values of the intervals of the
        /// available triggers - for a newly added trigger by the user, the initializing data will be provided according
        /// to these values.
        /// </summary>
        private void RefreshIntervals()
        {
            DateTime currentTime = DateTime.Now;
            // Seconds are kept, so a new trigger starts at the moment the dialog opened, e.g.
            // 14:05:37.
            TimeSpan time = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);
            // Each template gets a RepeatInterval of its own, so a change made through one of them
            // is not seen by the others.
            Func<RepeatInterval> repeatInterval = () => new RepeatInterval { Enabled = false, RepeatSpan = new System.TimeSpan(0, 15, 0), DurationSpan = new System.TimeSpan(0, 1, 0, 0) };
            IBardCoreStructure.TaskScheduler.DailyTrigger dailyTrigger = new IBardCoreStructure.TaskScheduler.DailyTrigger { BeginTime = time, RepeatInterval = repeatInterval(), DaysInterval = 1 };
            DailyTrigger = new DailyTriggerVM(dailyTrigger);
            IBardCoreStructure.TaskScheduler.WeeklyTrigger weeklyTrigger = new IBardCoreStructure.TaskScheduler.WeeklyTrigger { BeginTime = time, RepeatInterval = repeatInterval(), WeeksInterval = 1, WeekDays = 0 };
            // Monday is switched on after construction, since WeekDays starts at 0.
            WeeklyTrigger = new WeeklyTriggerVM(weeklyTrigger) { IsMondayIncluded = true };
            IBardCoreStructure.TaskScheduler.MonthlyTrigger monthlyTrigger = new IBardCoreStructure.TaskScheduler.MonthlyTrigger { BeginTime = time, RepeatInterval = repeatInterval() };
            MonthlyTrigger = new MonthlyTriggerVM(monthlyTrigger);
            // The first day of the month is preselected for a new monthly trigger.
            MonthlyTrigger.DaysOfMonth[0] = true;
            IBardCoreStructure.TaskScheduler.OnIdleTrigger onIdleTrigger = new IBardCoreStructure.TaskScheduler.OnIdleTrigger { RepeatInterval = repeatInterval(), IdleTime = 100 };
            OnIdleTrigger = new OnIdleTriggerVM(onIdleTrigger);            
        }

        /// <summary>
        /// Depending on the specified type of the trigger, the selectedTrigger property is set to one of the triggers
        /// which are edited in the modal dialog.
        /// </summary>
        /// <param name="type">Type of the trigger.</param>
        private void SetEditedTiggerBasedOnType(TriggerType type)
        {
            switch (type)
            {
                case TriggerType.Daily:
                    this.SelectedTrigger = DailyTrigger;
                    break;
                case TriggerType.Weekly:
                    this.SelectedTrigger = WeeklyTrigger;
                    break;
                case TriggerType.Monthly:
                    SelectedTrigger = MonthlyTrigger;
                    break;
                case TriggerType.OnIdle:
                    this.SelectedTrigger = OnIdleTrigger;
                    break;
            }
            // The property notifications are re-raised on the reused template so the view shows
            // its current values.
            SelectedTrigger.RaisePropertyChangeForEach();
        }

        /// <summary>
        /// Called when the trigger edited in the schedule dialog changes;
        /// in such a case the corresponding description needs to be refreshed.
        /// </summary>
        private void EditedItem_TriggerPropertyChanged(object sender, EventArgs e)
        {
            // Only the selected trigger's description is refreshed, since this handler is hooked
            // only to the selected trigger.
            SelectedTrigger.RefreshDescription();
        }
 
        #endregion Methods
    }
}
