using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Items.ListView;
using iBardWpfClient.ViewModels.Modals;

namespace iBardWpfClient.ViewModels.Items.Tasks
{
    /// <summary>
    /// Task row with its e-mail and SMS notifications (file and database tasks). The settings are
    /// edited in the notifications dialog; whether any is on is read in the background.
    /// </summary>
    public abstract class TaskNotificationsVM : TaskLeaf
    {
        private const string AreNotificationsSetProperty = "AreNotificationsSet";

        private readonly BackupNotificationsService _notificationsService;
        private readonly BackupNotificationsVM _notificationsVM;
        private bool _isCompressed;
        private ICommand _notificationsCommand;

        protected TaskNotificationsVM(IBackupTask task, BackupNotificationsService notificationsService, BackupNotificationsVM notificationsVM)
            : base(task)
        {
            _notificationsService = notificationsService;
            _notificationsVM = notificationsVM;
            var root = task as ISynchronizationRoot;
            var database = task as IDatabaseBackupTask;
            _isCompressed = root != null ? root.Compression : database != null && database.Compression;
            if (database != null)
                Name = database.DatabaseName;
            TaskId = root != null ? root.DatabaseID : database != null ? database.BackupInfoIdOnServer : null;
            LongBindingSet.RegisterPropertyToLoad(AreNotificationsSetProperty,
                () => TaskId != null && _notificationsService.GetNotifications(TaskId.Value).Any(n => n.IsEmailNotification || n.IsSmsNotification), true);
        }

        /// <summary>
        /// The id of the task on the server, under which its notifications are kept; null until the
        /// server knows the task.
        /// </summary>
        public long? TaskId { get; private set; }

        /// <summary>
        /// Whether the task's data is compressed; a change is saved at once.
        /// </summary>
        public bool IsCompressed
        {
            get { return _isCompressed; }
            set
            {
                var root = BackupTask as ISynchronizationRoot;
                if (root != null)
                    root.Compression = value;
                var database = BackupTask as IDatabaseBackupTask;
                if (database != null)
                    database.Compression = value;
                Set(() => IsCompressed, ref _isCompressed, value);
                UpdateTask();
            }
        }

        /// <summary>
        /// False until it is read from the service.
        /// </summary>
        public bool AreNotificationsSet
        {
            get { return (LongBindingSet.Value(AreNotificationsSetProperty, true) as bool?) ?? false; }
        }

        /// <summary>
        /// The notifications dialog of this task; available once the server knows the task.
        /// </summary>
        public BackupNotificationsVM Notifications
        {
            get { return _notificationsVM; }
        }

        public ICommand NotificationsCommand
        {
            get
            {
                return LazyInit(ref _notificationsCommand, () => new RelayCommand(() =>
                {
                    _notificationsVM.OpenDialog(_notificationsService, TaskId.Value, Name);
                    LongBindingSet.Reset();
                    RaisePropertyChanged(AreNotificationsSetProperty);
                }, () => TaskId != null));
            }
        }
    }
}
