/*
 * Wraps the workspace schedules view model as the schedule-choice step of the files backup wizard.
 * It forwards commands and the schedule list. For the selected descriptor it keeps a ScheduleVM
 * built from the full schedule fetched through SchedulesService, and Triggers is read from that
 * ScheduleVM. Inner property changes are re-raised under the same names, and a SchedulesList
 * change re-selects the current descriptor so its schedule is fetched again. The chosen descriptor
 * goes to the shared wizard object on leaving and is restored on opening, and Next is blocked
 * while data is saving.
 */
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Wizards.General;
using System.Windows.Input;
using IBardCoreStructure.TaskScheduler;
using System.ComponentModel;
using iBardWpfClient.Services;
using Unity;
using iBardWpfClient.Infrastructure;
using ScheduleContentVM = iBardWpfClient.ViewModels.Workspaces.SchedulesVM;
using Language;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.General;
using Utils;

namespace iBardWpfClient.ViewModels.Wizards.FilesBackupVMs
{
    public class SchedulesVM : WizardStepVM<FilesBackupWizardObject>
    {
        private ScheduleContentVM _schedulesVM;

        /// <summary>
        /// Built from the schedule fetched for the selected descriptor; null when nothing is
        /// selected.
        /// </summary>
        private ScheduleVM _selectedSchedule;
        private SchedulesService _schedulesService;

        /// <summary>
        /// True only during the reload in OnBaseSchedulesVMPropertyChanged, which lets the setter
        /// accept null.
        /// </summary>
        private bool _reloadInternal;

        [InjectionMethod]
        public void Inject(SchedulesService schedulesService)
        {
            _schedulesService = schedulesService;
        }

        #region commands

        public ICommand AddScheduleCommand
        {
            get
            {
                return _schedulesVM.AddScheduleCommand;
            }
        }

        public ICommand RemoveScheduleCommand
        {
            get
            {
                return _schedulesVM.RemoveScheduleCommand;
            }
        }

        public ICommand EditScheduleCommand
        {
            get
            {
                return _schedulesVM.EditScheduleCommand;
            }
        }

        #endregion

        #region properties
        public override string Title { get { return Language.Resource.ChooseFilesBackupSchedule; } }

        public override bool CanNext
        {
            get
            {
                return !IsSavingData;
            }
        }

        public bool IsSavingData
        {
            get
            {
                return _schedulesVM.IsSavingData;
            }
            set
            {
                _schedulesVM.IsSavingData = value;
                RaisePropertyChanged(() => CanNext);
            }
        }

        #region ScheduleDescriptorVM

        public ScheduleDescriptorVMsList SchedulesList
        {
            get
            {
                return _schedulesVM.SchedulesList;
            }
        }

        public ScheduleDescriptorVM SelectedScheduleDescriptor
        {
            get
            {
                return _schedulesVM.SelectedSchedule;
            }
            set
            {
                // Outside a reload, a null assignment is ignored and the current selection is
                // kept.
                if (!_reloadInternal && value == null)
                {
                    return;
                }

                _schedulesVM.SelectedSchedule = value;
                // SelectedIndex now reads the new descriptor's ItemIndex, so the inner index
                // follows it, or becomes -1 for null.
                _schedulesVM.SetSelectedScheduleIndex(SelectedIndex);
                if (value != null)
                {
                    // Reads the property back, so it fetches the schedule for the descriptor that
                    // the inner view model now holds.
                    Schedule schedule = _schedulesService.Get(SelectedScheduleDescriptor);
                    _selectedSchedule = new ScheduleVM(schedule);
                }
                else
                {
                    _selectedSchedule = null;
                }
                RaisePropertyChanged(() => SelectedScheduleDescriptor);
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedSchedule);
                RaisePropertyChanged(() => Triggers);
            }
        }

        #endregion

        #region ScheduleVM

        public ScheduleVM SelectedSchedule
        {
            get { return _selectedSchedule; }
        }

        public int SelectedScheduleIndex
        {
            get { return _schedulesVM.SelectedScheduleIndex; }
        }

        public TriggerVMsCollection Triggers
        {
            get
            {
                if (_selectedSchedule != null)
                    return _selectedSchedule.Triggers;

                return null;
            }
        }



        #endregion

        #region computed
        public bool IsDbSchedule
        {
            get
            {
                return false;
            }
        }

        public int SelectedIndex
        {
            get
            {
                if (_schedulesVM.SelectedSchedule != null)
                    return _schedulesVM.SelectedSchedule.ItemIndex;
                return -1;
            }
        }
        #endregion

        #endregion

        public override NextStepEffect OnLeaveStep()
        {
            CommonObject.SelectedSchedule = _schedulesVM.SelectedSchedule;
            return NextStepEffect.Proceed;
        }

        protected override void OnFirstOpen()
        {
            _schedulesVM = VMContainer.BuildUpNew<ScheduleContentVM>();
            _schedulesVM.Open();
            // Selects the first descriptor, which needs a non-empty list; an empty list throws.
            SelectedScheduleDescriptor = SchedulesList[0];
            _schedulesVM.SetSelectedScheduleIndex(0);
            // Writes that first descriptor to CommonObject, so OnOpen restores it rather than
            // null.
            OnLeaveStep();

            // Subscribed after the initial selection, so notices raised during that setup are not
            // re-raised through the handler.
            _schedulesVM.PropertyChanged += OnBaseSchedulesVMPropertyChanged;
        }

        protected override void OnOpen()
        {
            // Sets the inner view model directly, so the cached ScheduleVM and Triggers are not
            // refreshed here.
            _schedulesVM.SelectedSchedule = CommonObject.SelectedSchedule;
        }

        protected override void OnClose()
        {
            _schedulesVM.Close();
            _schedulesVM.PropertyChanged -= OnBaseSchedulesVMPropertyChanged;
        }

        private void OnBaseSchedulesVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SchedulesList")
            {
                // Example: with descriptor D selected, the null assignment passes because the flag
                // is set, and it clears the cached schedule and sets the index to -1. After the
                // flag drops, assigning D fetches its schedule again from the reloaded data.
                _reloadInternal = true;
                var sd = SelectedScheduleDescriptor;
                SelectedScheduleDescriptor = null;
                _reloadInternal = false;
                SelectedScheduleDescriptor = sd;
            }

            if (e.PropertyName == "IsSavingData")
            {
                RaisePropertyChanged(() => CanNext);
            }
            // Every inner change is re-raised under its own name, including ones this class has no
            // property for.
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
