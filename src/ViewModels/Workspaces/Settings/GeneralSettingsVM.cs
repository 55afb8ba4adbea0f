/*
 * Backs the general settings page. Most editable properties write their value to SettingsService
 * as soon as they are assigned, then raise change notification. SaveSettings writes them all
 * again, persists the application config and hands the auto-download flag to the auto-updater
 * service. OnOpen hides errors and reloads the values, reading the computer name and remote-logout
 * flag on a pool thread. Save is enabled only by the AllowRemoteLogout and
 * AutoDownloadRecentVersion setters, and it is disabled again during loading and after saving. The
 * password fields are checked through the string indexer, which records errors in ErrorCollection
 * and turns the change-password command on or off before ChangePassword runs.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCommon.Paths;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication.Exceptions;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Helpers;
using Language;
using Unity;
using Ookii.Dialogs.Wpf;
using ServiceClientCommon;
using WpfUtil.Interactiviti;
using Utils;
using iBardWpfClient.Services;
using Utils.Translation;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
   internal class GeneralSettingsVM : BaseViewModel
    {
       #region Fields private


        /// <summary>
        /// Backing fields for the bound properties; all but the auto-download flag are also pushed
        /// straight into SettingsService by their setters.
        /// </summary>
        private bool _allowRemoteLogout;
        private string _computerName;
        private bool _isDefaultAccount;
        private bool _isAutostartEnabled;
        private bool _isDefaultGuiAccount;
        private bool _autoStartBackups;
        private string _tempFolder;
        /// <summary>
        /// Its setter does not forward this flag; only SaveSettings copies it to the auto-updater
        /// service.
        /// </summary>
        private bool _autoDownloadRecentVersion;

        /// <summary>
        /// Command fields start null and are created on first access through LazyInit in the
        /// command properties.
        /// </summary>
        private DelegateCommand<object> _changePassword;
        private DelegateCommand<object> _selectTempFolderCommand;
        private BackgroundCommandVM _saveCommand;
        private ICommand _setComputerNameToDefaultCommand;
       #endregion
       #region Fields internal
       /// <summary>
       /// Assigned once by Inject; the property setters dereference it, so no setter may run before
       /// injection.
       /// </summary>
       private SettingsService _settingsService;
       private IServiceAdministrator _serviceAdministrator;
       #endregion

        #region Inject

        /// <summary>
        /// Called by the Unity container after construction. Enables the change-password command up
        /// front; the indexer then re-evaluates it each time a password field is validated.
        /// </summary>
        [InjectionMethod]
        public void Inject(SettingsService settingsService, IServiceAdministrator serviceAdministrator)
        {
            _settingsService = settingsService;
            _serviceAdministrator = serviceAdministrator;
            ChangePasswordCommand.CanExecuteProp = true;
        }

        #endregion
        #region Properties public

        /// <summary>
        /// Like most setters here, this writes to SettingsService before Set, so the service
        /// receives the value even when it equals the current one.
        /// </summary>
        public bool AutoStartBackups
        {
            get { return _autoStartBackups; }
            set
            {
                _settingsService.AutoStartBackups = value;
                Set(() => AutoStartBackups, ref _autoStartBackups, value);
            }
        }

        public bool IsDefaultAccount
        {
            get { return _isDefaultAccount; }
            set
            {
                _settingsService.IsDefaultProfile = value;
                Set(() => IsDefaultAccount, ref _isDefaultAccount, value); 
            }
        }

        public bool IsDefaultGuiAccount
        {
            get { return _isDefaultGuiAccount; }
            set
            {
                _settingsService.IsDefaultGuiProfile = value;
                Set(() => IsDefaultGuiAccount, ref _isDefaultGuiAccount, value);
            }
        }

        public bool IsAutostartEnabled
        {
            get { return _isAutostartEnabled; }
            set
            {
                _settingsService.IsAutostartEnabled = value;
                Set(() => IsAutostartEnabled, ref _isAutostartEnabled, value);
            }
        }

        /// <summary>
        /// Never writes to a service; the value waits for SaveSettings.
        /// </summary>
        public bool AutoDownloadRecentVersion
        {
            get { return _autoDownloadRecentVersion; }
            set
            {
                // CanExecute is set before Set, so even assigning an unchanged value enables Save.
                SaveCommandVM.CanExecute = true;
                Set(() => AutoDownloadRecentVersion, ref _autoDownloadRecentVersion, value);
            }
        }

        /// <summary>
        /// Written to the service on every assignment, including the one from the pool thread in
        /// LoadSettings and the one from SetComputerNameToDefaultCommand.
        /// </summary>
        public string ComputerName
        {
            get { return _computerName; }
            set
            {
                _settingsService.ComputerName = value;
                Set(() => ComputerName, ref _computerName, value);
            }
        }

        public string TempFolder
        {
            get { return _tempFolder; }
            set
            {
                _settingsService.TempPath = value;
                Set(() => TempFolder, ref _tempFolder, value);
            }
        }

        /// <summary>
        /// Unlike the other service-backed setters, this one enables Save after Set; LoadSettings
        /// avoids that by assigning the field through Set directly.
        /// </summary>
        public bool AllowRemoteLogout
        {
            get { return _allowRemoteLogout; }
            set
            {
                _settingsService.AllowRemoteLogout = value;
                Set(() => AllowRemoteLogout, ref _allowRemoteLogout, value);
                SaveCommandVM.CanExecute = true;
            }
        }

        /// <summary>
        /// Plain auto-properties without notification; ChangePasswordCommand raises PropertyChanged
        /// for them by hand after each attempt.
        /// </summary>
        public string OldPassword { get; set; }

        public string NewPassword1 { get; set; }

        public string NewPassword2 { get; set; }

        #endregion
        #region Overrided method internal

        protected override void OnOpen()
        {
            base.OnOpen();
            // Errors stay hidden until the user first tries to change the password, which turns
            // ErrorVisibility on.
            ErrorVisibility = false;
            LoadSettings();
            // Loaded without the setter, so Save stays disabled until the user changes something.
            Set(() => AutoDownloadRecentVersion, ref _autoDownloadRecentVersion, _serviceAdministrator.AutoUpdaterService.AutoDownloadNewVersion);
        }

        #endregion
        #region Methods privates

        /// <summary>
        /// Writes every value to the service again, although the setters already did. The temp path
        /// goes first, outside the try block. A failure on the computer name or remote logout is
        /// shown and logged, and the remaining writes still run.
        /// </summary>
        private void SaveSettings()
        {
            _settingsService.TempPath = TempFolder;

            try
            {
                _settingsService.ComputerName = ComputerName;
                _settingsService.AllowRemoteLogout = AllowRemoteLogout;
            }
            catch(Exception ex)
            {
                ModelContainer.Resolve<IGuiProvider>().ShowErrorMessage(ex);
                Logger.WriteException(ex);
            }

            _settingsService.IsDefaultProfile = IsDefaultAccount;
            _settingsService.IsAutostartEnabled = IsAutostartEnabled;
            _settingsService.IsDefaultGuiProfile = IsDefaultGuiAccount;

            _settingsService.AutoStartBackups = AutoStartBackups;
            // Persists the application config, then disables Save; the auto-download flag is
            // handed to the auto-updater service only after that.
            AppConfig.Instance.SaveAppConfig();
            SaveCommandVM.CanExecute = false ;

            _serviceAdministrator.AutoUpdaterService.AutoDownloadNewVersion = AutoDownloadRecentVersion;
        }

        /// <summary>
        /// Assigns through the setters, so each loaded value is also written back to the service
        /// unchanged.
        /// </summary>
        private void LoadSettings()
        {
            IsDefaultGuiAccount = _settingsService.IsDefaultGuiProfile;
            IsDefaultAccount = _settingsService.IsDefaultProfile;
            IsAutostartEnabled = _settingsService.IsAutostartEnabled;
            // Cleared here because none of the later assignments in this method enable Save; the
            // only setter that would, AllowRemoteLogout's, is bypassed below.
            SaveCommandVM.CanExecute = false;

            AutoStartBackups = _settingsService.AutoStartBackups;
            TempFolder = _settingsService.TempPath;

            // ComputerName and AllowRemoteLogout come from the service and may involve a remote
            // call, so they are read off the UI thread. The property notifications are therefore
            // raised from a pool thread, and the Save button is left to the user's edits.
            ThreadPool.QueueUserWorkItem(param =>
                                     {
                                         try
                                         {
                                             ComputerName = _settingsService.ComputerName;
                                             // Bypasses the setter, so the loaded value is not
                                             // pushed back to the service.
                                             Set(() => AllowRemoteLogout, ref _allowRemoteLogout, _settingsService.AllowRemoteLogout);
                                         }
                                         catch (RemoteException ex)
                                         {
                                             // If a read fails, the values not yet assigned keep
                                             // their previous state; ComputerName may already be
                                             // updated when the AllowRemoteLogout read is the one
                                             // that fails.
                                             MessageBoxHelper.ShowAndLogError(ex);
                                         }
                                     });
        }

        /// <summary>
        /// Does nothing when the new passwords differ or the old one is empty; the indexer normally
        /// keeps the command disabled in those cases. On success the fields are cleared and the
        /// command is disabled until validation re-enables it. On ChangePasswordException the
        /// entered values stay, so the user can correct them.
        /// </summary>
        private void ChangePassword()
        {
            if (NewPassword1 == NewPassword2 && !string.IsNullOrEmpty(OldPassword))
            {
                try
                {
                    _settingsService.ChangePassword(OldPassword, NewPassword1);

                    OldPassword = "";
                    NewPassword1 = "";
                    NewPassword2 = "";
                    ErrorVisibility = false;
                    
                    MessageBoxHelper.ShowInfo(Resource.PSF_PasswordChangedSuccessufully);
                    ChangePasswordCommand.CanExecuteProp = false;
                }
                catch (ChangePasswordException ex)
                {
                    MessageBoxHelper.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Format check for a new password, delegated to SettingsService; the indexer calls it for
        /// both new-password fields.
        /// </summary>
        private bool ValidatePassword(string password)
        {
            return _settingsService.IsPasswordCorrect(password);
        }

        #endregion
        #region Commands

        /// <summary>
        /// Goes through the ComputerName setter, so the machine name reaches the service at once
        /// and is validated like a typed name; it does not enable Save.
        /// </summary>
        public ICommand SetComputerNameToDefaultCommand
        {
            get
            {
                return this.LazyInit(ref _setComputerNameToDefaultCommand,(() => 
                                     new RelayCommand(() => ComputerName = Environment.MachineName)));
            }
        }

        /// <summary>
        /// Wraps SaveSettings; its CanExecute flag is the Save switch that the setters,
        /// LoadSettings and SaveSettings toggle.
        /// </summary>
        public BackgroundCommandVM SaveCommandVM
        {
            get { return this.LazyInit(ref _saveCommand,( () => 
                new BackgroundCommandVM(new DelegateCommand<object>(param => SaveSettings()))));
            }
        }

        public DelegateCommand<object> SelectTempFolderCommand
        {
            get
            {
                return this.LazyInit(ref _selectTempFolderCommand,(() =>
                             new DelegateCommand<object>(param =>
                                    {
                                        var fileBrowser = new VistaFolderBrowserDialog
                                        {
                                            Description = Resource.SelectTempFolderLocation
                                        };
                                        // Only an explicit true result applies the chosen path,
                                        // which the TempFolder setter then sends to the service.
                                        bool? fileBrowserRes = fileBrowser.ShowDialog();
                                        if (fileBrowserRes != null && (bool)fileBrowserRes)
                                        {
                                            string newPath = fileBrowser.SelectedPath;
                                            TempFolder = newPath;
                                        }
                                    }
                            )));
            }
        }

        public DelegateCommand<object> ChangePasswordCommand
        {
            get
            {
                return this.LazyInit(ref _changePassword,(() =>
                                     new DelegateCommand<object>(
                                        param =>
                                            {
                                                // Making errors visible first means validation
                                                // messages appear from the first attempt on, even
                                                // when the change is refused.
                                                ErrorVisibility = true;
                                                if (!ErrorCollection.HasError)
                                                {
                                                    ChangePassword();
                                                }
                                                // Raised after the attempt so the bound fields
                                                // re-read the values, showing them cleared after a
                                                // success and validating them again through the
                                                // indexer.
                                                this.RaisePropertyChanged(() => OldPassword);
                                                this.RaisePropertyChanged(() => NewPassword1);
                                                this.RaisePropertyChanged(() => NewPassword2);
                                            })));
            }
        }

        #endregion

        #region Inherited methods

        protected override void InitValidation()
        {
            // A null name passes; an empty name fails, and any other name must be a valid remote
            // path part.
            AddValidationRule("Others", "ComputerName", () =>
            {
                if (ComputerName != null)
                {
                    bool isCorrect = !string.IsNullOrEmpty(ComputerName) &&

                                     IBardVisualRemotePath.IsRemotePathPartValid(ComputerName);

                    if (isCorrect)
                        return null;
                    return Resource.InvalidComputerName;
                }

                return null;
            });

            // Surrounding spaces are ignored. An empty path passes, so clearing the field is
            // allowed; otherwise the trimmed path must be an existing directory, e.g. ' C:\Temp '
            // passes if C:\Temp exists.
            AddValidationRule("Others", "TempFolder", (first) =>
            {
                var trimmedTemp = TempFolder.Trim();
                bool res = System.IO.Directory.Exists(trimmedTemp) || string.IsNullOrEmpty(trimmedTemp);
                if (!res)
                {
                    return Resource.FolderPathIsInvalid;
                }
                return null;
            });

            AddValidationGroup("Running");
        }

        #endregion

        /// <summary>
        /// Validation indexer for the password fields: returns the error text for columnName, or an
        /// empty string when the field is valid. It keeps ErrorCollection in step, so HasError
        /// reflects every field validated so far.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = "";
                if (columnName == "OldPassword")
                {
                    // The old password is flagged as missing only once a new password has been
                    // typed.
                    if (string.IsNullOrEmpty(OldPassword) && !string.IsNullOrEmpty(NewPassword1))
                    {
                        result = Resource.PSF_CurrentPasswordIncorrect;
                        ErrorCollection.AddError(columnName, result);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }
                if (columnName == "NewPassword1")
                {
                    // An empty value is not an error here; it only keeps the command disabled
                    // below.
                    if (!ValidatePassword(NewPassword1) && !string.IsNullOrEmpty(NewPassword1))
                    {
                        result = Resource.PSF_IncorrectPasswordFormat;
                        ErrorCollection.AddError(columnName, result);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }
                if (columnName == "NewPassword2")
                {
                    // Format errors take precedence over a mismatch. Two well-formed but different
                    // passwords give the mismatch text, and an empty second password with a filled
                    // first one also counts as a mismatch.
                    if (!ValidatePassword(NewPassword2) && !string.IsNullOrEmpty(NewPassword2))
                    {
                        result = Resource.PSF_IncorrectPasswordFormat;
                        ErrorCollection.AddError(columnName, result);
                    }
                    else if(NewPassword1 != NewPassword2)
                    {
                        result = Resource.PSF_PasswordsDoNotMatch;
                        ErrorCollection.AddError(columnName,result);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }
                // Enabled only when no recorded error remains and both new passwords are filled;
                // an old-password error counts only once that field has been validated.
                if (ErrorCollection.HasError || string.IsNullOrEmpty(NewPassword1) || string.IsNullOrEmpty(NewPassword2))
                {
                    ChangePasswordCommand.CanExecuteProp = false;
                }
                else
                {
                    ChangePasswordCommand.CanExecuteProp = true;
                }
                
                // Runs on every query, whichever column was asked for.
                OnValidated();
                return result;
            }
        }
    }
}
