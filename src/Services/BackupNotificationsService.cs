/*
 * Reads and writes backup notification settings through IUserActionsFacade and exposes feature
 * flags for the channels the user may use. The daily service passes its calls straight through.
 * The abstract backup service merges the settings returned for one task onto six defaults, one per
 * notification type, and wraps each in a view model with its label. The file and database
 * subclasses differ only in which facade calls fetch and save the settings.
 */
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.Services.General;
using Language;
using Unity;
using ServiceClientCommon;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.ViewModels.Modals;

namespace iBardWpfClient.Services
{
    public class DailyBackupNotificationsService : ServiceBase
    {
        #region fields

        /// <summary>
        /// Set in Inject; the subclasses use it to reach their file or database calls.
        /// </summary>
        protected IUserActionsFacade userActions;
        protected FeaturesService featuresService;
        #endregion fields

        #region Public
        [InjectionMethod]
        public void Inject(IServiceFacade serviceFacade, FeaturesService featService)
        {
            this.userActions = serviceFacade.UserActionsFacade;
            this.featuresService = featService;
        }

        public bool CanNotifyPartner
        {
            get { return this.featuresService.CanNotifyPartner; }
        }

        public bool CanNotifyDailyBySms
        {
            get { return this.featuresService.CanNotifyDailyBySms; }
        }

        public bool CanNotifyDailyByEmail
        {
            get { return this.featuresService.CanNotifyDailyByEmail; }
        }

        public IDailyNotificationsSetting GetDailyNotifications()
        {
            return this.userActions.GetDailyNotifications();
        }

        public bool UpdateDailyNotifications(IDailyNotificationsSetting notificationsSetting)
        {
            return this.userActions.UpdateDailyNotifications(notificationsSetting);
        }
        #endregion
    }

    public abstract class BackupNotificationsService : DailyBackupNotificationsService
    {
        #region Public
        protected abstract IEnumerable<IBackupNotificationsSetting> GetNotificationsFromApi(long taskId);

        public abstract bool UpdateNotifications(long backupTaskId, IEnumerable<NotificationSettingVM> notifications);

        public bool CanNotifyBySms
        {
            get { return this.featuresService.CanNotifyBySms; }
        }

        public bool CanNotifyByEmail
        {
            get { return this.featuresService.CanNotifyByEmail; }
        }

        /// <summary>
        /// Six labels whose positions match TaskType minus one; the list is built anew on each
        /// access.
        /// </summary>
        private IList<string> NotificationDescriptions
        {
            get
            {
                return new List<string>
                    {
                        Resource.NotificationBackupStartLabel,
                        Resource.NotificationBackupStartDelayedLabel,
                        Resource.NotificationBackupFinishedOkLabel,
                        Resource.NotificationBackupFinishedWarningLabel,
                        Resource.NotificationBackupFinishedErrorLabel,
                        Resource.NotificationBackupFinishedDelayed1Label
                    };
            }
        }

        /// <summary>
        /// Settings from the API replace defaults at slot TaskType - 1, so a TaskType outside 1 to
        /// 6 makes the indexing throw, and a duplicate type keeps the last one read. For example, a
        /// setting with TaskType 3 lands at index 2 and gets the finished-ok label.
        /// </summary>
        public IEnumerable<NotificationSettingVM> GetNotifications(long backupTaskId)
        {
            var rawNotifications = this.GetNotificationsFromApi(backupTaskId);

            var notifications = this.CreateInitialNotifications();

            foreach (var noti in rawNotifications)
            {
                notifications[noti.TaskType-1] = noti;
            }

            // Counter that the Select advances; ToList runs the Select once, so each entry gets
            // its own description however often the result is enumerated.
            int i = 0;

            // Only the last slot (i = 5 with six entries) becomes a ComplexNotificationSettingVM,
            // which also carries the second delayed label.
            return notifications.Select(x =>
                    i >= notifications.Count - 1
                        ?(NotificationSettingVM)new ComplexNotificationSettingVM(this, x, this.NotificationDescriptions[i++], Resource.NotificationBackupFinishedDelayed2Label)
                        : new NotificationSettingVM(this, x, this.NotificationDescriptions[i++])
                ).ToList();
        }

        /// <summary>
        /// Builds one setting per label with TaskType 1 to 6, so types the API does not return
        /// still appear.
        /// </summary>
        private IList<IBackupNotificationsSetting> CreateInitialNotifications()
        {
            var result = new List<IBackupNotificationsSetting>();

            for (int i = 0; i < NotificationDescriptions.Count; i++)
            {
                result.Add(new BackupNotificationsSetting { TaskType = i + 1 });
            }

            // Indexes 1 and 5 are the two delayed notifications and start with TaskTime 1; the
            // others keep what BackupNotificationsSetting sets.
            result[1].TaskTime = 1;
            result[5].TaskTime = 1;

            return result;
        }
        #endregion
    }

    public class FileBackupNotificationsService : BackupNotificationsService
    {
        protected override IEnumerable<IBackupNotificationsSetting> GetNotificationsFromApi(long taskId)
        {
            return userActions.GetFileBackupNotifications(taskId);
        }

        /// <summary>
        /// GetRawSetting unwraps each view model, and ToList materializes the sequence before it
        /// goes to the facade.
        /// </summary>
        public override bool UpdateNotifications(long backupTaskId, IEnumerable<NotificationSettingVM> notifications)
        {
            return userActions.UpdateFileBackupNotifications(backupTaskId, notifications.Select(x => x.GetRawSetting()).ToList());
        }
    }

    public class DatabaseBackupNotificationsService : BackupNotificationsService
    {
        protected override IEnumerable<IBackupNotificationsSetting> GetNotificationsFromApi(long taskId)
        {
            return userActions.GetDatabaseBackupNotifications(taskId);
        }

        public override bool UpdateNotifications(long backupTaskId, IEnumerable<NotificationSettingVM> notifications)
        {
            return userActions.UpdateDatabaseBackupNotifications(backupTaskId, notifications.Select(x => x.GetRawSetting()).ToList());
        }
    }
}
