/*
 * Drives the sharing dialog for the one remote file named by IBardPath. It handles two kinds of
 * sharing: with individual users by login, and through a public link that can have a password and
 * an expiration date. OnOpen loads both states from ShareService inside a background busy
 * operation. Most commands change only local state, and user removals wait in _toRemove, but
 * generating or deleting the link calls the service at once. SaveAndCloseCommand pushes the link
 * settings first and then the user list. Link generation and link customization each go through
 * one of two curtain controllers built in Inject, so Inject must run before any command or OnOpen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using IBardCommon.Paths;
using IBardCore.Communication.WebServices.Wrappers;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Providers;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.Items;
using Language;
using Unity;
using System.Text.RegularExpressions;
using Utils;
using WpfUtil;
using WpfUtil.Helpers;
using GalaSoft.MvvmLight.CommandWpf;


namespace iBardWpfClient.ViewModels.Modals.Actions
{
    internal class ShareFileVM : WindowViewModel
    {
        private string _userLogin;
        
        /// <summary>
        /// Visual remote path of the shared file; every service call wraps it with
        /// IBardVisualRemotePath.Wrap first.
        /// </summary>
        private string _iBardPath;
        private bool _isLinkGenerated;

        private bool _canGeneratePassword;
        private bool _canGenerateExpirationDate;

        /// <summary>
        /// These two flags are set only by the callbacks handed to the curtain controllers in
        /// Inject, and ClearProperties resets both to false.
        /// </summary>
        private bool _unavailableCustomizeLinkActionPerformed;
        private bool _unavailableLinkGenerationActionPerformed;


        private string _sharringLink;
        private string _fileName;

        private DateTime? _expirationDate;
        private bool _isExpirationDateSet;
        private bool _isPasswordSet;
        private string _password;
        private Permission _selectedPermission;
        private ObservableCollection<ShareUserEntryVM> _sharings;
        private bool _isShareInside;

        /// <summary>
        /// Entries removed from Sharings but not yet unshared on the server; UpdateSharingInside
        /// acts on them at save, and only ClearProperties empties the list.
        /// </summary>
        private readonly List<ShareUserEntryVM> _toRemove = new List<ShareUserEntryVM>();
        private ShareService _shareService;
        private List<Permission> _permissions;

        private ICommand _generateLinkCommand;
        private CurtainController _canCustomizeLinkCurtainController;
        private CurtainController _canGenerateLinkCurtainController;
        private ICommand _removeSharingLinkCommand;
        private ICommand _saveAndCloseCommand;
        private ICommand _removeExpirationDateCommand;
        private ICommand _removePassowrdCommand;
        private ICommand _setExpirationDateCommand;
        private RelayCommand<ShareUserEntryVM> _removeSharing;
        private ICommand _addUserCommand;
        private RelayCommand _changePlanCommand;



        /// <summary>
        /// Unity calls this after construction. Until it runs, _shareService and both controllers
        /// are null. The link-generation controller guards GenerateLinkCommand, while the customize
        /// controller guards passwords, expiration dates and ChangePlanCommand.
        /// </summary>
        [InjectionMethod]
        public void Inject(ShareService shareService, CurtainControllersFactory curtainControllersFactory)
        {
            _shareService = shareService;



            _canGenerateLinkCurtainController =
                curtainControllersFactory.CreateCurtainController(
                    () => UnavailableLinkGenerationActionPerformed = true);

            _canCustomizeLinkCurtainController =
                curtainControllersFactory.CreateCurtainController(
                    () => UnavailableCustomizeLinkActionPerformed = true);
            
           
        }

        public ICommand GenerateLinkCommand
        {
            get
            {
                // GenerateLink runs only through the link-generation controller, with
                // ShareService.CanGenerateLink supplied as the availability check.
                return LazyInit(ref _generateLinkCommand, () => new RelayCommand(() =>
                                                                                     {
                                                                                         _canGenerateLinkCurtainController.
                                                                                             PerformPotientallyUnavailableAction
                                                                                             (_shareService.CanGenerateLink,
                                                                                              GenerateLink);
                                                                                     }));
            }
        }

        public ICommand RemoveSharingLinkCommand
        {
            get
            {
                return LazyInit(ref _removeSharingLinkCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               // The link is deleted on the server immediately, not
                                                               // at save. Afterwards only local flags are reset;
                                                               // SharingOutsideInfo keeps the old object, and the
                                                               // Password assignment marks it as password-changed.
                                                               _shareService.DeleteFileSharingOutsidde(SharingOutsideInfo.SharingId);

                                                               IsLinkGenerated = false;

                                                               IsPasswordSet = false;
                                                               Password = String.Empty;

                                                               IsExpirationDateSet = false;
                                                           }));
            }
        }

        public ICommand ShareInsideCommand
        {
            // Unlike the other commands this one skips LazyInit, so every get returns a new
            // RelayCommand.
            get { return new RelayCommand(() => IsShareInside = true); }
        }

        public ICommand SetExpirationDateCommand
        {
            get
            {
                return LazyInit(ref _setExpirationDateCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               // Stops here when CheckCanCreateExpirationDate
                                                               // returns false. Otherwise the date starts at the
                                                               // current local time for the user to adjust.
                                                               if (!CheckCanCreateExpirationDate())
                                                                   return;
                                                               IsExpirationDateSet = true;
                                                               ExpirationDate = DateTime.Now;
                                                           }));
            }
        }
        
        public ICommand SaveAndCloseCommand
        {
            get
            {
                return LazyInit(ref _saveAndCloseCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               // Link settings are saved only while a link exists,
                                                               // and they are saved before the user list. An
                                                               // exception in UpdateLinkSharingInfo skips
                                                               // UpdateSharingInside entirely. An exception, or a
                                                               // failed user call reported by UpdateSharingInside,
                                                               // counts as an error.
                                                               bool error;
                                                               try
                                                               {
                                                                   if (IsLinkGenerated)
                                                                       UpdateLinkSharingInfo();
                                                                   error = UpdateSharingInside();
                                                               }
                                                               catch (Exception e)
                                                               {
                                                                   Logger.WriteException(e);
                                                                   error = true;
                                                               }

                                                               // On error the dialog does not close. It warns,
                                                               // clears all local state and reloads from the
                                                               // service through OnOpen, so unsaved edits are
                                                               // discarded.
                                                               if (error)
                                                               {
                                                                   MessageBoxHelper.ShowWarning(Resource.ErrorsOccured);
                                                                   ClearProperties();
                                                                   OnOpen();
                                                                   return;
                                                               }

                                                              
                                                               Close();
                                                           }));
            }
        }

        public ICommand RemoveExpirationDateCommand
        {
            get
            {
                return LazyInit(ref _removeExpirationDateCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               {
                                                                   // Only local state changes here. At save
                                                                   // UpdateLinkSharingInfo sends a null date, because
                                                                   // IsExpirationDateSet is then false.
                                                                   ExpirationDate = null;
                                                                   IsExpirationDateSet = false;
                                                               }
                                                           }));
            }
        }

        public RelayCommand<ShareUserEntryVM> RemoveSharing
        {
            get
            {
                return LazyInit(ref _removeSharing,
                                () => new RelayCommand<ShareUserEntryVM>
                                          (shareUserEntryVM =>
                                               {
                                                   // Removal is deferred. The entry is marked Delete
                                                   // and queued, and the server is told only when
                                                   // UpdateSharingInside runs at save.
                                                   shareUserEntryVM.ShareAction = ShareAction.Delete;
                                                   _toRemove.Add(shareUserEntryVM);
                                                   Sharings.Remove(shareUserEntryVM);
                                                   RaisePropertyChanged(() => Sharings);
                                               }));
            }
        }

        public ICommand AddUserCommand
        {
            get
            {
                return LazyInit(ref _addUserCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               // The validation rule passes an empty login, so the
                                                               // IsNullOrEmpty test is still needed. A login
                                                               // already present in Sharings is ignored, so adding
                                                               // the same address twice leaves one entry.
                                                               if (!Validate() || Sharings.Any(user => user.Login == UserLogin) ||
                                                                   String.IsNullOrEmpty(UserLogin))
                                                                   return;

                                                               // The write flag comes from SelectedPermission at
                                                               // the moment of adding. The entry is marked Add, and
                                                               // the login box is emptied for the next one.
                                                               var p = new IBardFileWrapper.Privileges(UserLogin, true,
                                                                                      SelectedPermission.Write);


                                                               Sharings.Add(new ShareUserEntryVM(p, ShareAction.Add));
                                                               RaisePropertyChanged(() => Sharings);
                                                               UserLogin = String.Empty;
                                                           }));
            }
        }

        public ICommand RemovePassowrdCommand
        {
            get
            {
                return LazyInit(ref _removePassowrdCommand,
                                () => new RelayCommand(() =>
                                                           {
                                                               // The Password setter already clears IsPasswordSet
                                                               // when the value changes. The explicit assignment
                                                               // also covers a password that was already empty,
                                                               // where Set reports no change.
                                                               Password = String.Empty;
                                                               IsPasswordSet = false;
                                                           }));
            }
        }

        public ICommand ChangePlanCommand
        {
            get
            {
                return LazyInit(ref _changePlanCommand,
                                () =>
                                new RelayCommand(() => _canCustomizeLinkCurtainController.ChangePlanAction()));
            }
        }

        public bool UnavailableCustomizeLinkActionPerformed
        {
            get { return _unavailableCustomizeLinkActionPerformed; }
            set { Set(() => UnavailableCustomizeLinkActionPerformed, ref _unavailableCustomizeLinkActionPerformed, value); }
        }

        public bool UnavailableLinkGenerationActionPerformed
        {
            get { return _unavailableLinkGenerationActionPerformed; }
            set
            {
                Set(() => UnavailableLinkGenerationActionPerformed, ref _unavailableLinkGenerationActionPerformed, value);
            }
        }


        public List<Permission> Permissions
        {
            get { return _permissions; }
            set { Set(() => Permissions, ref _permissions, value); }
        }

        public Permission SelectedPermission
        {
            get { return _selectedPermission; }
            set { Set(() => SelectedPermission, ref _selectedPermission, value); }
        }

        public string Language
        {
            // Culture name of the translation manager's current language, read fresh on every get
            // and never announced through change notification.
            get { return Utils.Translation.TranslationManager.Instance.CurrentLanguage.TextInfo.CultureName; }
        }

        public bool IsLinkGenerated
        {
            get { return _isLinkGenerated; }
            set { Set(() => IsLinkGenerated, ref _isLinkGenerated, value); }
        }

        public bool IsExpirationDateSet
        {
            get { return _isExpirationDateSet; }
            set { Set(() => IsExpirationDateSet, ref _isExpirationDateSet, value); }
        }


        public string IBardPath
        {
            get { return _iBardPath; }
            set { Set(() => IBardPath, ref _iBardPath, value); }
        }

        public string FileName
        {
            get { return _fileName; }
            set { Set(() => FileName, ref _fileName, value); }
        }

        public string UserLogin
        {
            get { return _userLogin; }
            set { Set(() => UserLogin, ref _userLogin, value); }
        }

        /// <summary>
        /// Plain auto-property without change notification. It is null when the file has no public
        /// link, and every service call that returns link data replaces it.
        /// </summary>
        public ISharingOutside SharingOutsideInfo { get; set; }

        public string SharringLink
        {
            get { return _sharringLink; }
            set { Set(() => SharringLink, ref _sharringLink, value); }
        }

        public bool CanGenerateExpirationDate
        {
            get { return _canGenerateExpirationDate; }
            set { Set(() => CanGenerateExpirationDate, ref _canGenerateExpirationDate, value); }
        }

        public bool CanGeneratePassword
        {
            get { return _canGeneratePassword; }
            set { Set(() => CanGeneratePassword, ref _canGeneratePassword, value); }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                // Set returns true only on a real change, so IsPasswordSet follows actual edits:
                // assigning an empty string marks no password, and any other string marks one.
                if (Set(() => Password, ref _password, value))
                {
                    IsPasswordSet = value != String.Empty;
                }

                
                // Runs on every assignment, changed or not, and dereferences SharingOutsideInfo,
                // so that object must exist whenever Password is assigned.
                SharingOutsideInfo.HasPasswordChanged = true;
            }
        }

        public DateTime? ExpirationDate
        {
            get { return _expirationDate; }
            set { Set(() => ExpirationDate, ref _expirationDate, value); }
        }

        public bool IsPasswordSet
        {
            get { return _isPasswordSet; }
            set { Set(() => IsPasswordSet, ref _isPasswordSet, value); }
        }

        public ObservableCollection<ShareUserEntryVM> Sharings
        {
            get { return _sharings; }
            set { Set(() => Sharings, ref _sharings, value); }
        }

        public bool IsShareInside
        {
            get { return _isShareInside; }
            set { Set(() => IsShareInside, ref _isShareInside, value); }
        }

        protected override void OnOpen()
        {
            // InitSharingInside has to run first, because InitSharingOutside reads the
            // IsShareInside flag it sets to decide whether to auto-generate a link.
            PerformBackgroundBusyOperation(() =>
                                                  {
                                                      InitSharingInside();
                                                      InitSharingOutside();
                                                  });      
        }

       

        void InitSharingInside()
        {
            // Starts from an empty collection so that Sharings is not null even when nobody has
            // access.
            Sharings = new ObservableCollection<ShareUserEntryVM>();

            var ibp = IBardVisualRemotePath.Wrap(IBardPath);

            var usersInfo = _shareService.GetSharingInsideUsers(ibp);

            if (usersInfo.Count > 0)
            {
                IsShareInside = true;

                Sharings = new ObservableCollection<ShareUserEntryVM>(
                    usersInfo.Select(privilege =>
                                     new ShareUserEntryVM(privilege,
                                                          ShareAction.None)));
            }

            // The permission choices are rebuilt on every open: a read entry with flag false and a
            // write entry with flag true. The read entry is selected by default.
            Permissions = new List<Permission>()
            {
                new Permission(Resource.PermissionsCheckRead, false),
                new Permission(Resource.PermissionsCheckWrite, true)
            };

            SelectedPermission = Permissions[0];
        }

        void InitSharingOutside()
        {
            SharingOutsideInfo = null;
            SharingOutsideInfo = _shareService.GetSharingOutside(IBardVisualRemotePath.Wrap(IBardPath));

            if (SharingOutsideInfo != null)
            {  
                SharringLink = SharingOutsideInfo.SharingLink;
                IsLinkGenerated = true;

                ExpirationDate = SharingOutsideInfo.ExpirationDate;
                // Both null and DateTime's default value (year 1) count as having no expiration
                // date.
                IsExpirationDateSet = ExpirationDate != null && ExpirationDate.Value != new DateTime(1, 1, 1);

                IsPasswordSet = SharingOutsideInfo.IsPasswordSet;
                return;
            }

            
            // Reached only when no link exists. A file not shared with any user gets a link
            // generated automatically if CanGenerateLink allows it, and a file already shared with
            // users stays without one.
            if (IsShareInside == false)
            {
                if (_shareService.CanGenerateLink())
                {
                    GenerateLink();
                }
            }
            else
            {
                IsLinkGenerated = false;
            }

            
        }

        protected override void OnClose()
        {
            // Resetting state before base.OnClose means a reopened dialog starts empty and gets
            // everything again from OnOpen.
            ClearProperties();

            base.OnClose();
        }

        private void ClearProperties()
        {
            UserLogin = String.Empty;
            // Writes the field directly and so skips the Password setter, which would dereference
            // SharingOutsideInfo; on reload OnOpen sets that object to null.
            _password = String.Empty;
            SharringLink = String.Empty;
            _toRemove.Clear();

            ExpirationDate = null;
            IsExpirationDateSet = false;

            IsShareInside = false;

            SelectedPermission = null;
            IsLinkGenerated = false;

            UnavailableCustomizeLinkActionPerformed = false;
            UnavailableLinkGenerationActionPerformed = false;
        }

        protected override void InitValidation()
        {
            // An empty login produces no error. Any other login must match the case-insensitive
            // address pattern: a quoted or dotted local part, an @, then a bracketed IPv4 literal
            // or a dotted domain. A mismatch returns a fixed message string.
            AddValidationRule("UserLogin", () =>
                                               {
                                                   if (String.IsNullOrEmpty(UserLogin))
                                                   {
                                                       return null;
                                                   }

                                                   var result =
                                                       Regex.IsMatch(UserLogin,
                                                                     @"^(?(" +
                                                                     "\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$",
                                                                     RegexOptions.IgnoreCase);

                                                   if (result)
                                                   {
                                                       return null;
                                                   }

                                                   return "To nie jest email!";
                                               });
        }

        public bool CheckCanCreatePassword()
        {
            // Passes the availability check to the customize controller with a callback that sets
            // CanGeneratePassword, then reports the flag. ClearProperties never resets the flag,
            // so once true it stays true for this instance.
            _canCustomizeLinkCurtainController.
                        PerformPotientallyUnavailableAction
                    (_shareService.CanGeneratePassword, () => CanGeneratePassword = true);

            return CanGeneratePassword;
        }

        public bool CheckCanCreateExpirationDate()
        {
            _canCustomizeLinkCurtainController.
                           PerformPotientallyUnavailableAction
                        (_shareService.CanGenerateDate, () => CanGenerateExpirationDate = true);
            
            return CanGenerateExpirationDate;
        }


        private bool UpdateSharingInside()
        {
            bool error = false;

            // Each unshare and share call has its own try block, so one failed user does not stop
            // the rest. Any failure only turns the returned flag true.
            foreach (var shareUserEntryVM in _toRemove)
            {
                try
                {
                    _shareService.UnShareFileWithUser(IBardVisualRemotePath.Wrap(IBardPath),
                                                      shareUserEntryVM.Login);
                }
                catch (Exception)
                {
                    error = true;

                }
            }

            // Entries still listed with None, Add or Change are sent with their current write
            // flag.
            foreach (var shareUserEntryVM in Sharings.Where(a => a.ShareAction == ShareAction.None || a.ShareAction == ShareAction.Add || a.ShareAction == ShareAction.Change))
            {
                try
                {
                    _shareService.ShareFile(IBardVisualRemotePath.Wrap(IBardPath), shareUserEntryVM.Login,
                                            true, shareUserEntryVM.SelectedPermission.Write);
                }
                catch (Exception)
                {
                    error = true;
                }
            }

            return error;
        }

        private void UpdateLinkSharingInfo()
        {


            // Local password and expiration state is copied onto SharingOutsideInfo, with an unset
            // date sent as null. The object returned by EditSharingOutside then replaces the local
            // one.
            SharingOutsideInfo.Password = Password;
            SharingOutsideInfo.IsPasswordSet = Password != String.Empty;
            SharingOutsideInfo.ExpirationDate = IsExpirationDateSet ? ExpirationDate : null;

            SharingOutsideInfo = _shareService.EditSharingOutside(SharingOutsideInfo);
        }
        
        void GenerateLink()
        {
            // A null result leaves IsLinkGenerated and SharringLink unchanged, but
            // SharingOutsideInfo is left null.
            SharingOutsideInfo = _shareService.ShareOutside(IBardVisualRemotePath.Wrap(IBardPath));

            if (SharingOutsideInfo == null)
            {
               return;
            }

            IsLinkGenerated = true;
            SharringLink = SharingOutsideInfo.SharingLink;
        }
    }
}
