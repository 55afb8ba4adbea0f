/*
 * Unity calls Inject before the view opens, and OnFirstOpen then builds the list from the service.
 * Add and Edit each wrap a schedule in a ScheduleVM and open the modal editor; only a confirmed
 * dialog goes on to Save. Remove asks for confirmation instead. Save runs the service call
 * together with the list update, so they succeed or fail as one step. It also toggles IsSavingData
 * around that step.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Modals;
using Unity;

namespace iBardWpfClient.ViewModels.Items.TaskScheduler
{
    /// <summary>
    /// The list of schedules with its add, edit and remove commands, shared by the Schedules tab
    /// and the schedule steps of the wizards. A schedule is edited in ScheduleEditVM and saved
    /// through SchedulesService; a schedule that the service refuses is not saved, and the reason
    /// is shown.
    /// </summary>
    public class BaseSchedulesVM : BaseViewModel
    {
        /// <summary>
        /// Both services are set by Inject; OnFirstOpen and every command use them, so they must be
        /// injected before either runs.
        /// </summary>
        private SchedulesService _schedulesService;
        private DialogPromptsProvider _dialogPromptsProvider;
        /// <summary>
        /// Null until OnFirstOpen; AddScheduleCommand stays disabled while it is null.
        /// </summary>
        private ScheduleDescriptorVMsList _schedulesList;
        private ScheduleDescriptorVM _selectedSchedule;
        private bool _isSavingData;
        private ICommand _addScheduleCommand;
        private ICommand _editScheduleCommand;
        private ICommand _removeScheduleCommand;

        /// <summary>
        /// The Unity container calls a method marked InjectionMethod when it builds this view
        /// model.
        /// </summary>
        [InjectionMethod]
        public void Inject(SchedulesService schedulesService, DialogPromptsProvider dialogPromptsProvider)
        {
            _schedulesService = schedulesService;
            _dialogPromptsProvider = dialogPromptsProvider;
        }

        /// <summary>
        /// Raised anew (with the same list) after every saved change, so that holders of a
        /// selected schedule read it again.
        /// </summary>
        public ScheduleDescriptorVMsList SchedulesList
        {
            get { return _schedulesList; }
        }

        public ScheduleDescriptorVM SelectedSchedule
        {
            get { return _selectedSchedule; }
            set { Set(() => SelectedSchedule, ref _selectedSchedule, value); }
        }

        public bool IsSavingData
        {
            get { return _isSavingData; }
            set { Set(() => IsSavingData, ref _isSavingData, value); }
        }

        public void SetSelectedScheduleIndex(int selectedIndex)
        {
            // An index out of range, such as -1 when nothing is selected, clears the selection
            // instead of throwing.
            SelectedSchedule = selectedIndex >= 0 && selectedIndex < _schedulesList.Count ? _schedulesList[selectedIndex] : null;
        }

        public ICommand AddScheduleCommand
        {
            get
            {
                // Adding is disabled once the count reaches the service limit; for example, with a
                // limit of 5 and 5 schedules listed, the command is off.
                return LazyInit(ref _addScheduleCommand, () => new RelayCommand(AddSchedule,
                    () => _schedulesList != null && _schedulesList.Count < _schedulesService.MaxSchedulesAmount));
            }
        }

        /// <summary>
        /// Edits the schedule at the index given as the parameter, or the selected one.
        /// </summary>
        public ICommand EditScheduleCommand
        {
            get
            {
                // An int parameter outside the list gives null, which EditSchedule ignores; any
                // other parameter, null included, falls back to the selection.
                return LazyInit(ref _editScheduleCommand, () => new RelayCommand<object>(parameter =>
                    EditSchedule(parameter is int ? (int)parameter >= 0 && (int)parameter < _schedulesList.Count ? _schedulesList[(int)parameter] : null : SelectedSchedule)));
            }
        }

        /// <summary>
        /// Removes the schedule given as the parameter, or the selected one; the default schedule
        /// stays.
        /// </summary>
        public ICommand RemoveScheduleCommand
        {
            get
            {
                // CanExecute applies the same fallback, so the command is off when neither a
                // parameter nor a selection is present, and for the default schedule.
                return LazyInit(ref _removeScheduleCommand, () => new RelayCommand<ScheduleDescriptorVM>(
                    schedule => RemoveSchedule(schedule ?? SelectedSchedule),
                    schedule => (schedule ?? SelectedSchedule) != null && !(schedule ?? SelectedSchedule).IsDefaultProfile));
            }
        }

        protected override void OnFirstOpen()
        {
            // The field has no notifying setter, so the new list is announced by hand.
            _schedulesList = new ScheduleDescriptorVMsList(_schedulesService.AllSchedules.Select(schedule => new ScheduleDescriptorVM(schedule)));
            RaisePropertyChanged(() => SchedulesList);
        }

        private void AddSchedule()
        {
            // The service supplies the starting schedule; a cancelled dialog adds nothing.
            var schedule = new ScheduleVM(_schedulesService.CreateNewSchedule());
            if (!Edit(schedule, true))
                return;
            Save(() =>
            {
                // The descriptor returned by Add goes into the list, not the edited view model, so
                // the row shows what the service stored.
                var added = new ScheduleDescriptorVM(_schedulesService.Add(schedule.ToSchedule()));
                _schedulesList.Add(added);
                SelectedSchedule = added;
            });
        }

        private void EditSchedule(ScheduleDescriptorVM descriptor)
        {
            if (descriptor == null)
                return;
            // The schedule is read from the service for editing; the descriptor changes only if
            // the dialog is confirmed and Set succeeds.
            var schedule = new ScheduleVM(_schedulesService.Get(descriptor.Descriptor));
            if (!Edit(schedule, false))
                return;
            Save(() =>
            {
                descriptor.Descriptor = _schedulesService.Set(descriptor.Descriptor, schedule.ToSchedule());
                // The descriptor's properties all read through Descriptor, so every one of them is
                // announced after it is replaced.
                descriptor.RaisePropertyChangeForEach();
            });
        }

        private void RemoveSchedule(ScheduleDescriptorVM descriptor)
        {
            // A declined confirmation leaves both the service and the list unchanged.
            if (!_dialogPromptsProvider.ShowDeleteScheduleConfirmationDialog(descriptor.Name))
                return;
            Save(() =>
            {
                // The service goes first, so a refused removal throws before the row leaves the
                // list.
                _schedulesService.Remove(descriptor.Descriptor);
                _schedulesList.Remove(descriptor);
                // A removed selection moves to the first remaining schedule, or to null when the
                // list is empty.
                if (SelectedSchedule == descriptor)
                    SelectedSchedule = _schedulesList.FirstOrDefault();
            });
        }

        private static bool Edit(ScheduleVM schedule, bool isNew)
        {
            var editVM = VMContainer.Resolve<ScheduleEditVM>();
            editVM.IsNew = isNew;
            editVM.Schedule = schedule;
            editVM.OpenDialog();
            // A dialog closed without a result (null) counts as a cancel.
            return editVM.DialogResult == true;
        }

        private void Save(Action save)
        {
            IsSavingData = true;
            try
            {
                // If the action throws, SchedulesList is not raised; an exception of any other
                // type still propagates, but finally clears IsSavingData.
                save();
                RaisePropertyChanged(() => SchedulesList);
            }
            catch (ConstraintsNotSatisfiedException e)
            {
                MessageBoxHelper.ShowError(e);
            }
            finally
            {
                IsSavingData = false;
            }
        }
    }
}
