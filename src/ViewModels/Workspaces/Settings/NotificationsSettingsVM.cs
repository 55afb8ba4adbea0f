/*
 * Backs the notification settings page: daily backup reports by email and by SMS, partner
 * notification, and partner details. OnOpen loads the saved values in the background straight into
 * the fields, so loading neither saves nor triggers the plan check, and sets _isLoaded when done.
 * After that each user toggle goes through its setter. For SMS and email the setter first asks the
 * notification service whether the plan allows the change, then saves all three flags through
 * Update in the background and flips the value back if saving failed. OnClose resets the loaded
 * flag and the unavailable-action flag.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.General;
using Language;
using Unity;
using Utils;
using IBardCoreStructure.RemoteCommunication;
using Ookii.Dialogs.Wpf;
using WpfUtil.Helpers;
using iBardWpfClient.Services.Providers;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
    class NotificationsSettingsVM : BaseViewModel
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// False until OnOpen's background load finishes, and false again after OnClose; while it
        /// is false the SMS and email setters skip the plan check.
        /// </summary>
        bool _isLoaded;

        bool _notifyPartner;
        bool _hasPartner;
        bool _isDailyNotificationBySms;
        bool _isDailyNotificationByEmail;

        string _partnerNameAndSurname;
        string _partnerEmail;

        /// <summary>
        /// Set to true when a toggle is refused by the plan check; OnOpen and OnClose reset it.
        /// </summary>
        bool _unavailableActionPerformed;

        ICommand _changePlanCommand;

        UserService _userService;
        DailyBackupNotificationsService _notificationsService;

        private CurtainController _curtainController;

        #endregion

        #region DEPENDENCY INJECTION

        /// <summary>
        /// Unity calls this after construction, so the services and the curtain controller are null
        /// until injection has run.
        /// </summary>
        [InjectionMethod]
        public void Inject(DailyBackupNotificationsService notificationsService, UserService userService,
            CurtainControllersFactory curtainControllersFactory)
        {
            _notificationsService = notificationsService;
            _userService = userService;

            // Each view model gets its own controller from the factory, and ChangePlanCommand uses
            // it.
            _curtainController = curtainControllersFactory.CreateCurtainController();
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets or sets a value indicating whether an unavailable action was performed.
        /// </summary>
        /// <value><c>true</c> if an unavailable action was performed; otherwise, <c>false</c>.</value>
        public bool UnavailableActionPerformed
        {
            get { return _unavailableActionPerformed; }
            set
            {
                Set(() => UnavailableActionPerformed, ref _unavailableActionPerformed, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance have partner.
        /// </summary>
        /// <value><c>true</c> if this instance have partner; otherwise, <c>false</c>.</value>
        public bool HasPartner
        {
            get { return _hasPartner; }
            set
            {
                Set(() => HasPartner, ref _hasPartner, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to notify partners.
        /// </summary>
        /// <value><c>true</c> if we shoild to notify partners; otherwise, <c>false</c>.</value>
        public bool NotifyPartner
        {
            get { return _notifyPartner; }
            set
            {
                // Only a real change is saved. For example, the user turns it on and Update
                // returns false; the completion step then sets the field back to false and raises
                // the change so the check box unticks.
                if (Set(() => NotifyPartner, ref _notifyPartner, value))
                {
                    // Shared by both callbacks, it stays false unless Update returned true; Update
                    // also returns false when it caught an exception.
                    bool isSuccessful = false;
                    PerformBackgroundOperation(
                        () =>
                        {
                            isSuccessful = Update();
                        },
                        () =>
                        {
                            if (!isSuccessful)
                            {
                                // The field is flipped directly, bypassing the setter, so the
                                // revert is not saved again.
                                _notifyPartner = !_notifyPartner;
                                RaisePropertyChanged(() => NotifyPartner);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is daily notification by SMS.
        /// </summary>
        /// <value><c>true</c> if this instance is daily notification by SMS; otherwise, <c>false</c>.</value>
        public bool IsDailyNotificationBySms
        {
            get { return _isDailyNotificationBySms; }
            set
            {
                // A refused change is dropped before the field is touched, so the field keeps its
                // old value and only UnavailableActionPerformed turns true; before loading
                // finishes no check is made.
                if (!_notificationsService.CanNotifyDailyBySms && _isLoaded)
                {
                    UnavailableActionPerformed = true;
                    return;
                }

                if (Set(() => IsDailyNotificationBySms, ref _isDailyNotificationBySms, value))
                {
                    bool isSuccessful = false;
                    PerformBackgroundOperation(
                        () =>
                        {
                            isSuccessful = Update();
                        },
                        () =>
                        {
                            if (!isSuccessful)
                            {
                                // Reverts the field without going through the setter, so neither
                                // the plan check nor a second save runs.
                                _isDailyNotificationBySms = !_isDailyNotificationBySms;
                                RaisePropertyChanged(() => IsDailyNotificationBySms);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is daily notification by email.
        /// </summary>
        /// <value><c>true</c> if this instance is daily notification by email; otherwise, <c>false</c>.</value>
        public bool IsDailyNotificationByEmail
        {
            get { return _isDailyNotificationByEmail; }
            set
            {
                // Same gate as for SMS, using the email permission.
                if (!_notificationsService.CanNotifyDailyByEmail && _isLoaded)
                {
                    UnavailableActionPerformed = true;
                    return;
                }

                if (Set(() => IsDailyNotificationByEmail, ref _isDailyNotificationByEmail, value))
                {
                    bool isSuccessful = false;
                    PerformBackgroundOperation(
                        () =>
                            {
                                isSuccessful = Update();
                            },
                        () =>
                            {
                                if (!isSuccessful)
                                {
                                    _isDailyNotificationByEmail = !_isDailyNotificationByEmail;
                                    RaisePropertyChanged(() => IsDailyNotificationByEmail);
                                }
                            });
                }
            }
        }

        /// <summary>
        /// Partner's name and surname.
        /// </summary>
        public string PartnerNameAndSurname
        {
            get { return _partnerNameAndSurname; }
            set
            {
                Set(() => PartnerNameAndSurname, ref _partnerNameAndSurname, value);
            }
        }

        /// <summary>
        /// Partner email.
        /// </summary>
        public string PartnerEmail
        {
            get { return _partnerEmail; }
            set
            {
                Set(() => PartnerEmail, ref _partnerEmail, value);
            }
        }

        #endregion

        #region COMMANDS

        /// <summary>Command to change plan</summary>
        public ICommand ChangePlanCommand
        { 
            get
            {

                return LazyInit(ref _changePlanCommand, () =>
                    new RelayCommand(() =>
                    {
                        _curtainController.ChangePlanAction();
                    }));
            }
        }

        #endregion

        #region OVERRIDES

        protected override void OnOpen()
        {
            // Clears any earlier refusal so the notice does not show again on reopening.
            UnavailableActionPerformed = false;

            // Only shown until the saved value is loaded: a save from here would overwrite the
            // saved notifications with values not loaded yet.
            Set(() => NotifyPartner, ref _notifyPartner, _notificationsService.CanNotifyPartner);
            // Read directly from the user service, before the background load starts.
            HasPartner = _userService.HasPartner;

            // The loaded values are shown without going through the setters, so loading saves
            // nothing and no plan check refuses them.
            PerformBackgroundOperation(() =>
                                           {
                                               // A null result leaves the flags as they were, with
                                               // NotifyPartner still showing the CanNotifyPartner
                                               // value set above.
                                               var setting = _notificationsService.GetDailyNotifications();
                                               if (setting != null)
                                               {
                                                   Set(() => IsDailyNotificationByEmail, ref _isDailyNotificationByEmail, setting.IsDailyNotificationByEmail);
                                                   Set(() => IsDailyNotificationBySms, ref _isDailyNotificationBySms, setting.IsDailyNotificationBySms);
                                                   Set(() => NotifyPartner, ref _notifyPartner, setting.NotifyPartner);
                                               }

                                               // Without a partner profile the name and email keep
                                               // whatever they held, which may come from an earlier
                                               // open.
                                               var partner = _userService.GetPartnerProfile();
                                               if (partner != null)
                                               {
                                                   PartnerNameAndSurname = partner.NameAndSurname;
                                                   PartnerEmail = partner.Email;
                                               }

                                               // Set only at the end of the load, so toggles made
                                               // earlier bypass the plan check.
                                               _isLoaded = true;
                                           });
        }

        protected override void OnClose()
        {
            UnavailableActionPerformed = false;
            // Reopening the page starts with the plan checks off until the next load completes.
            _isLoaded = false;
        }

        #endregion

        #region PRIVATE METHODS
        
        /// <summary>
        /// Saves all three flags together from their current property values, so a single toggle
        /// also resends the other two. It returns false and shows the unknown-error box when the
        /// service reports failure or throws, and a thrown exception is also logged.
        /// </summary>
        private bool Update()
        {
            try
            {
                var result = _notificationsService.UpdateDailyNotifications(new DailyNotificationsSetting()
                {
                    IsDailyNotificationByEmail = IsDailyNotificationByEmail,
                    IsDailyNotificationBySms = IsDailyNotificationBySms,
                    NotifyPartner = NotifyPartner
                });

                if (!result)
                {
                    MessageBoxHelper.ShowUnknownError();
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                MessageBoxHelper.ShowUnknownError();
            }

            // Reached only after an exception.
            return false;
        }

        #endregion
    }
}
