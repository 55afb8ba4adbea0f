/*
 * Shows the schedules tab by delegating its list, selection, saving flag and add, remove and edit
 * commands to a BaseSchedulesVM resolved from the container on first open. That model's property
 * changes are raised again on this tab under the same names, and every open raises SchedulesList
 * so the bound list is reread. Members that read the model need OnFirstOpen to have run first.
 */
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using System.Windows.Input;

namespace iBardWpfClient.ViewModels.Workspaces
{
    public class SchedulesVM : TabViewModel
    {
        /// <summary>
        /// Kept here only and not passed to the model; SetSelectedScheduleIndex goes to the model
        /// and leaves this value unchanged.
        /// </summary>
        private int _selectedScheduleIndex;
        private BaseSchedulesVM _baseSchedulesVM;

        public ScheduleDescriptorVMsList SchedulesList
        {
            get { return _baseSchedulesVM.SchedulesList; }
        }

        public ScheduleDescriptorVM SelectedSchedule
        {
            get { return _baseSchedulesVM.SelectedSchedule; }
            set
            {
                _baseSchedulesVM.SelectedSchedule = value;
                RaisePropertyChanged(() => SelectedSchedule);
            }
        }

        public int SelectedScheduleIndex
        {
            get { return _selectedScheduleIndex; }
            set { Set(() => SelectedScheduleIndex, ref _selectedScheduleIndex, value); }
        }
           
        public bool IsSavingData
        {
            get { return _baseSchedulesVM.IsSavingData; }
            set {
                _baseSchedulesVM.IsSavingData = value;
                RaisePropertyChanged(() => IsSavingData);
            }
        }

        protected override void OnFirstOpen()
        {
            base.OnFirstOpen();
            _baseSchedulesVM = Infrastructure.VMContainer.Resolve<BaseSchedulesVM>();
            // The shared model's changes (a saved schedule, saving in progress) are passed on
            // under the same names.
            _baseSchedulesVM.PropertyChanged += (sender, args) => RaisePropertyChanged(args.PropertyName);
            // The handler is attached before Open, so changes raised while opening already reach
            // the tab.
            _baseSchedulesVM.Open();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            RaisePropertyChanged(() => SchedulesList);
        }

        public void SetSelectedScheduleIndex(int selectedIndex)
        {
            _baseSchedulesVM.SetSelectedScheduleIndex(selectedIndex);
        }

        public ICommand AddScheduleCommand
        {
            get { return _baseSchedulesVM.AddScheduleCommand; }
        }

        public ICommand RemoveScheduleCommand
        {
            get { return _baseSchedulesVM.RemoveScheduleCommand; }
        }

        public ICommand EditScheduleCommand
        {
            get { return _baseSchedulesVM.EditScheduleCommand; }
        }
    }
}
