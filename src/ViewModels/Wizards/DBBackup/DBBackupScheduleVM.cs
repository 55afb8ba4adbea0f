/*
 * Backs the database backup schedule page by wrapping a SchedulesVM built from VMContainer,
 * exposing its commands, schedule list and saving flag as they are and forwarding its property
 * changes. The selected schedule descriptor is loaded through SchedulesService into a ScheduleVM,
 * whose Triggers the page shows. OnFirstOpen creates _schedulesVM, so it must run before the
 * members that use it, and OnOpen and OnClose attach and detach the forwarding handler. The
 * encryption flags and the pricing link are resolved from ModelContainer on each read.
 */
using System.Linq;
using System.Windows.Input;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.TaskScheduler;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items.TaskScheduler;
using iBardWpfClient.ViewModels.Workspaces;
using iBardWpfClient.Infrastructure;

namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupScheduleVM : BaseViewModel
    {
        #region SchedulesVM

        public ICommand EditScheduleCommand
        {
            get { return _schedulesVM.EditScheduleCommand; }
        } 

        public ICommand AddScheduleCommand
        {
            get { return _schedulesVM.AddScheduleCommand; }
        }

        #endregion

        #region VM Bridge

        /// <summary>
        /// ViewModel bridge which connective together other ViewModels and using operational services
        /// </summary>
        public DBBackupViewModelsBridge VMBridge { private get; set; }

        #endregion

        #region DBBackupScheduleVM properties

        public int SelectedIndex
        {
            // -1 when no schedule is selected, otherwise the descriptor's ItemIndex.
            get { return _schedulesVM.SelectedSchedule != null ? _schedulesVM.SelectedSchedule.ItemIndex : -1; }
        }

        private uint _dbBackupFiles = 1;
        public uint MaximumDBBackups
        {
            get { return _dbBackupFiles; }
            // Values below 1 are stored as 1, so 0 becomes 1. The differential count below has no
            // such floor.
            set { Set(() => MaximumDBBackups, ref _dbBackupFiles, value < 1 ? 1 : value); }
        }

        private bool _compression;
        public bool Compression
        {
            get { return _compression; }
            set { Set(() => Compression, ref _compression, value); }
        }

        private uint _dbBackupDifferentialFiles;

        public uint MaximumDifferentialDBBcakups
        {
            get { return _dbBackupDifferentialFiles; }
            set
            {
                Set(() => MaximumDifferentialDBBcakups, ref _dbBackupDifferentialFiles, value);
            }
        }

        public ScheduleDescriptorVMsList SchedulesList
        {
            get { return _schedulesVM.SchedulesList; }
        }

        public bool IsEncryptionFeatureAvailable
        {
            get
            {
                var serviceFacade = ModelContainer.Resolve<ServiceClientCommon.IServiceFacade>();
                return serviceFacade.AvailableFeatures.EncryptionAvailable;
            }
        }

        public bool IsEncryptionAvailable
        {
            get
            {
                var serviceFacade = ModelContainer.Resolve<ServiceClientCommon.IServiceFacade>();
                // True only when the feature is offered and a key is already set.
                // IsCypherKeyNeeded covers the case of the feature without a key.
                return serviceFacade.AvailableFeatures.EncryptionAvailable && serviceFacade.CryptingProperties.IsKeySet;
            }
        }

        public bool IsCypherKeyNeeded
        {
            get
            {
                var serviceFacade = ModelContainer.Resolve<ServiceClientCommon.IServiceFacade>();
                return !serviceFacade.CryptingProperties.IsKeySet && IsEncryptionFeatureAvailable;
            }
        }

        public bool IsSavingData
        {
            get { return _schedulesVM.IsSavingData; }
            set 
            { 
                // Stored on the wrapped SchedulesVM, with the notification raised here for this
                // view model's own bindings.
                _schedulesVM.IsSavingData = value;
                RaisePropertyChanged(() => IsSavingData);
            }
        }

        private EncryptionType _encryptionType;
        public EncryptionType EncryptionType
        {
            get { return _encryptionType; }
            set { Set(() => EncryptionType, ref _encryptionType, value); }
        }

         public TriggerVMsCollection Triggers 
        {
            // Null until a schedule has been selected and loaded.
            get { return _selectedSchedule == null ? null : _selectedSchedule.Triggers ; }
        }

        private SchedulesVM _schedulesVM;

        private SchedulesService _schedulesService;

        private ScheduleVM _selectedSchedule;

        public ScheduleDescriptorVM SelectedScheduleDescriptor
        {
            get { return _schedulesVM.SelectedSchedule; }
            set
            {
                // A null value is ignored unless _reloadInternal is set, so outside callers cannot
                // clear the selection. Only the reload in OnBaseSchedulesVMPropertyChanged clears
                // it.
                if (_reloadInternal || value != null)
                {
                    _schedulesVM.SelectedSchedule = value;
                    _schedulesVM.SetSelectedScheduleIndex(SelectedIndex);

                    if (value != null)
                    {
                        // The getter returns the value just set on _schedulesVM, so this loads the
                        // chosen schedule afresh through the service.
                        var schedule = _schedulesService.Get(SelectedScheduleDescriptor);
                        _selectedSchedule = new ScheduleVM(schedule);
                    }
                    else
                    {
                        _selectedSchedule = null;
                    }

                    RaisePropertyChanged(() => SelectedIndex);
                    RaisePropertyChanged(() => Triggers);
                }
            }
        }

        

        private bool _reloadInternal;
        #endregion

        public string PriceListURL
        {
            get
            {
                var linkService = ModelContainer.Resolve<LinksService>();
                return linkService.LinkUrls.Pricing;
            }
        }

        protected override void OnFirstOpen()
        {
            _schedulesService = ModelContainer.Resolve<SchedulesService>();
            
            _schedulesVM = VMContainer.BuildUpNew<SchedulesVM>();
            _schedulesVM.Open();

            // With no schedules yet, nothing is selected.
            if (SchedulesList.Count > 0)
                SelectedScheduleDescriptor = SchedulesList[0];
            // The index is set to 0 even when the list is empty.
            _schedulesVM.SetSelectedScheduleIndex(0);

            _schedulesVM.PropertyChanged += OnBaseSchedulesVMPropertyChanged;
        }

        protected override void OnOpen()
        {
            // Subscribed again after OnClose; once only, as the wizard opens the page on every
            // visit.
            _schedulesVM.PropertyChanged -= OnBaseSchedulesVMPropertyChanged;
            _schedulesVM.PropertyChanged += OnBaseSchedulesVMPropertyChanged;
            if (SchedulesList.Count > 0)
            {
                // Single needs exactly one DatabaseBackup schedule in a non-empty list. If there
                // is none, or more than one, it throws.
                SelectedScheduleDescriptor =
                    SchedulesList.Single(sl => sl.Type == ScheduleType.DatabaseBackup);
            }

            // Each visit starts with the saving flag cleared.
            IsSavingData = false;

            RaisePropertyChanged(() => MaximumDBBackups);
            RaisePropertyChanged(() => MaximumDifferentialDBBcakups);
            RaisePropertyChanged(() => SelectedScheduleDescriptor);
        }

        protected override void OnClose()
        {
            // Guarded because _schedulesVM is created only in OnFirstOpen.
            if (_schedulesVM != null)
            {
                _schedulesVM.PropertyChanged -= OnBaseSchedulesVMPropertyChanged;
            }
        }

        private void OnBaseSchedulesVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SchedulesList")
            {
                // When the schedule list is rebuilt, the selection is cleared with _reloadInternal
                // set and then restored, which reloads the ScheduleVM and its Triggers. If nothing
                // was selected, restoring null is ignored.
                _reloadInternal = true;
                var previouslySelectedSchedule = SelectedScheduleDescriptor;
                SelectedScheduleDescriptor = null;
                _reloadInternal = false;
                SelectedScheduleDescriptor = previouslySelectedSchedule;
            }

            // Every SchedulesVM property change is raised again under the same name, which covers
            // the pass-through properties here, such as SchedulesList and IsSavingData.
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
