/*
 * Wraps one backup-notification setting for editing. Task and database identifiers pass straight
 * through to the setting. The SMS and e-mail flags are written to it only when the notification
 * service reports that channel available. When a channel is unavailable, trying to change its flag
 * leaves everything untouched and sends a ShowCurtainMessage through the messenger instead.
 * IsDirty records whether a flag really changed after construction, and GetRawSetting returns the
 * same object the flags were written into. A subclass adds a suffix text, and an event-args class
 * carries whether any notification is set.
 */
using System;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services;

namespace iBardWpfClient.ViewModels.Modals
{
    public class NotificationSettingVM : ViewModelBase
    {
        #region fields
        /// <summary>
        /// Flag setters write into this object directly, so edits made here are already on the
        /// instance GetRawSetting returns.
        /// </summary>
        private readonly IBackupNotificationsSetting _setting;
        private readonly BackupNotificationsService _notificationsService;
        string _description;
        bool _isSmsNotification;
        bool _isEmailNotification;
        #endregion

        #region public
        public NotificationSettingVM(BackupNotificationsService notificationsService, IBackupNotificationsSetting setting, string description)
        {
            _setting = setting;
            _notificationsService = notificationsService;
            this.Description = description;
            // These go through the guarded setters, so if a channel is unavailable the field keeps
            // false and the setter only compares against the setting, possibly sending a curtain
            // message during construction. The values read are no change of the user's.
            this.IsSmsNotification = setting.IsSmsNotification;
            this.IsEmailNotification = setting.IsEmailNotification;
            // The flag assignments above can set IsDirty when a stored true differs from the
            // false-initialized field, so it is reset here and a new instance starts clean.
            IsDirty = false;
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                this.Set(() => Description, ref _description, value);
            }
        }

        public bool IsSmsNotification
        {
            get
            {
                return _isSmsNotification;
            }
            set
            {
                // Available channel: the setting is written even when the value is unchanged, but
                // IsDirty only turns true when Set reports a real change, e.g. false to true.
                // IsDirty is never cleared again after construction.
                if (_notificationsService.CanNotifyBySms)
                {
                    _setting.IsSmsNotification = value;
                    if (this.Set(() => IsSmsNotification, ref _isSmsNotification, value))
                        IsDirty = true;
                }
                else
                {
                    // Unavailable channel: nothing is written, and a curtain message is sent only
                    // when the requested value differs from the stored one, so re-asserting the
                    // stored value stays silent.
                    if (_setting.IsSmsNotification != value)
                        MessengerInstance.Send(new ShowCurtainMessage());
                }
            }
        }

        public bool IsEmailNotification
        {
            get
            {
                return _isEmailNotification;
            }
            set
            {
                // Same rules as IsSmsNotification, gated on CanNotifyByEmail.
                if (_notificationsService.CanNotifyByEmail)
                {

                    _setting.IsEmailNotification = value;
                    if (this.Set(() => IsEmailNotification, ref _isEmailNotification, value))
                        IsDirty = true;
                }
                else
                {
                    if (_setting.IsEmailNotification != value)
                        MessengerInstance.Send(new ShowCurtainMessage());
                }
            }
        }

        /// <summary>
        /// This and the identifier properties below read and write the setting directly, with no
        /// change notification and no effect on IsDirty.
        /// </summary>
        public long TaskId
        {
            get
            {
                return _setting.TaskId;
            }
            set
            {
                _setting.TaskId = value;
            }
        }

        public int TaskType
        {
            get
            {
                return _setting.TaskType;
            }
            set
            {
                _setting.TaskType = value;
            }
        }

        public int TaskTime
        {
            get
            {
                return _setting.TaskTime;
            }
            set
            {
                _setting.TaskTime = value;
            }
        }

        public long DbId
        {
            get
            {
                return _setting.DbId;
            }
            set
            {
                _setting.DbId = value;
            }
        }

        public bool IsComplex { get; set; }

        public bool IsDirty { get; private set; }

        /// <summary>
        /// Returns the wrapped instance itself, including any flag changes made through this view
        /// model.
        /// </summary>
        public IBackupNotificationsSetting GetRawSetting()
        {
            return _setting;
        }
        #endregion
    }

    public class ComplexNotificationSettingVM: NotificationSettingVM
    {
        /// <summary>
        /// The base constructor runs first, so IsDirty is already reset when SuffixDescription is
        /// set; that setter does not touch IsDirty.
        /// </summary>
        public ComplexNotificationSettingVM(BackupNotificationsService notificationsService,IBackupNotificationsSetting setting,string description, string suffixDescription):base(notificationsService,setting,description)
        {
            SuffixDescription = suffixDescription;
        }

        private string _suffixDescription;
        public string SuffixDescription{
            get
            {
                return _suffixDescription;
            }
            set
            {
                this.Set(()=>SuffixDescription,ref _suffixDescription,value);
            }
        }
    }

    public class NotificationsChagedEventArgs:EventArgs{
        public NotificationsChagedEventArgs(bool isAnyNotificationsSet)
        {
            IsAnyNotificationsSet = isAnyNotificationsSet;
        }
        
        /// <summary>
        /// The private setter means the value can only come from the constructor.
        /// </summary>
        public bool IsAnyNotificationsSet{ get; private set; }
    }

    /// <summary>
    /// Empty marker type; receivers act on the message type alone.
    /// </summary>
    public class ShowCurtainMessage { }
}
