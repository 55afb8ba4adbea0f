using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using Unity;
using WpfUtil.Helpers;

namespace iBardWpfClient.ViewModels.Modals
{
    /// <summary>
    /// Dialog of the e-mail and SMS notifications of one backup task. Only the settings that were
    /// changed make the service save the list; a channel that the plan lacks offers the plan change
    /// instead.
    /// </summary>
    public abstract class BackupNotificationsVM : WindowViewModel
    {
        private BackupNotificationsService _notificationsService;
        private long _taskId;
        private string _taskName;
        private IList<NotificationSettingVM> _notifications;
        private bool _unavailableActionPerformed;
        private CurtainController _curtainController;
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        private ICommand _changePlanCommand;

        [InjectionMethod]
        public void Inject(CurtainControllersFactory curtainControllersFactory)
        {
            _curtainController = curtainControllersFactory.CreateCurtainController();
            MessengerInstance.Register<ShowCurtainMessage>(this, message => UnavailableActionPerformed = true);
        }

        public string TaskName
        {
            get { return _taskName; }
            private set { Set(() => TaskName, ref _taskName, value); }
        }

        public IList<NotificationSettingVM> Notifications
        {
            get { return _notifications; }
            private set { Set(() => Notifications, ref _notifications, value); }
        }

        /// <summary>
        /// Set when a notification that the plan lacks was asked for.
        /// </summary>
        public bool UnavailableActionPerformed
        {
            get { return _unavailableActionPerformed; }
            set { Set(() => UnavailableActionPerformed, ref _unavailableActionPerformed, value); }
        }

        public ICommand SaveCommand
        {
            get
            {
                return LazyInit(ref _saveCommand, () => new RelayCommand(() =>
                {
                    if (Notifications.Any(notification => notification.IsDirty))
                        _notificationsService.UpdateNotifications(_taskId, Notifications);
                    DialogResult = true;
                    Close();
                }));
            }
        }

        public ICommand CancelCommand
        {
            get { return LazyInit(ref _cancelCommand, () => new RelayCommand(Close)); }
        }

        public ICommand ChangePlanCommand
        {
            get { return LazyInit(ref _changePlanCommand, () => new RelayCommand(() => _curtainController.ChangePlanAction())); }
        }

        /// <summary>
        /// Shows the notifications of the task, as the service keeps them, and returns when the
        /// dialog is closed.
        /// </summary>
        public void OpenDialog(BackupNotificationsService notificationsService, long taskId, string taskName)
        {
            _notificationsService = notificationsService;
            _taskId = taskId;
            TaskName = taskName;
            UnavailableActionPerformed = false;
            Notifications = notificationsService.GetNotifications(taskId).ToList();
            OpenDialog();
        }
    }

    /// <summary>
    /// The notifications dialog of file and network location tasks.
    /// </summary>
    public class FileBackupNotificationsVM : BackupNotificationsVM
    {
    }

    /// <summary>
    /// The notifications dialog of database tasks.
    /// </summary>
    public class DatabaseBackupNotificationsVM : BackupNotificationsVM
    {
    }
}
