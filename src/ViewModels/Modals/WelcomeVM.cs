/*
 * Drives a welcome dialog where the user picks which backup wizard to start. OnOpen reads the
 * feature flags and the show-welcome setting into fields, picks the first available wizard type in
 * the order Files, Databases, network share, and enables Next if any feature is available. Next
 * resolves the chosen wizard from VMContainer, opens it, and then closes this dialog. The
 * show-welcome checkbox writes through to the settings service.
 */
using System.Windows.Input;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Wizards.DBBackup;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;
using iBardWpfClient.ViewModels.Wizards.NetworkBackupVM;

namespace iBardWpfClient.ViewModels.Modals
{
    public class WelcomeVM : WindowViewModel
    {
        /// <summary>
        /// OnOpen loads this from settings by writing the field directly, so opening the dialog
        /// never writes the setting back.
        /// </summary>
        bool _showWelcomeWindow;
        BackupWizardType _backupWizardType;
        private bool _isDbBackupAvailable;
        private bool _isFileBackupAvailable;
        private bool _isNetworkLocationBAvailable;
        private bool _nextEnabled;
        private ICommand _cancelCommands;
        private ICommand _nextCommand;
        
        private FeaturesService _featuresService;
        private LoginService _loginService;
        private SettingsService _settingsService;

        [Unity.InjectionMethod]
        public void Inject(FeaturesService featuresService, LoginService loginService, SettingsService settingsService)
        {
            _featuresService = featuresService;
            _loginService = loginService;
            _settingsService = settingsService;
        }

        public ICommand NextCommand
        {
            get
            {
                return this.LazyInit(ref _nextCommand,
                                     () => new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                                     {
                                         // A value other than the three handled types opens no
                                         // wizard, and only Close runs.
                                         switch (BackupWizardType)
                                         {
                                             case BackupWizardType.Files:
                                                 FilesBackupWizardVM filesBackupWizardVm = VMContainer.Resolve<FilesBackupWizardVM>();
                                                 filesBackupWizardVm.OpenDialog();
                                                 break;

                                             case BackupWizardType.Smb:
                                                 NetworkBackupWizardVM networkBackupWizardVm = VMContainer.Resolve<NetworkBackupWizardVM>();
                                                 networkBackupWizardVm.OpenDialog();
                                                 break;

                                             case BackupWizardType.Databases:
                                                 DBBackupWizardActionVM databaseWizardVm = VMContainer.Resolve<DBBackupWizardActionVM>();
                                                 databaseWizardVm.OpenDialog();
                                                 break;
                                         }
                                         // Close runs only after OpenDialog has returned for the
                                         // chosen wizard.
                                         Close();
                                     }));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this.LazyInit(ref _cancelCommands,
                                    () => new GalaSoft.MvvmLight.CommandWpf.RelayCommand(Close));
            }
        }

        public string WelcomeMessage
        {
            get 
            {
                // The logged user is passed as the first format argument of the localized message.
                return string.Format(Language.Resource.WelcomeMessage, _loginService.LoggedUser);
            }
        }

        public BackupWizardType BackupWizardType
        {
            get
            {
                return _backupWizardType;
            }
            set
            {
                Set(()=>BackupWizardType, ref _backupWizardType, value);
            }
        }

        public bool ShowWelcomeWindow
        {
            get
            {
                return _showWelcomeWindow;
            }
            set
            {
                // Each change is written straight to the settings service, with no change
                // notification raised here.
                _showWelcomeWindow = value;
                _settingsService.ShowWelcomeWindow = _showWelcomeWindow;
            }
        }
        
        /// <summary>
        /// These flags have no setters or notifications; OnOpen fills them in, and the view reads
        /// them from there.
        /// </summary>
        public bool DBBackupAvailable { get { return _isDbBackupAvailable; } }
        public bool FileBackupAvailable { get { return _isFileBackupAvailable; } }
        public bool NetworkLocationBackupAvailable { get { return _isNetworkLocationBAvailable; } }
        
        public bool NextEnabled { get { return _nextEnabled; } }

        public string DBBackupToolTip
        {
            get
            {
                // A null tooltip leaves the database option without a hint when the feature is
                // available; the hint appears only when it is unavailable.
                return _isDbBackupAvailable ? null : Language.Resource.TT_DatabaseBackupMenuItemOnDisabled;
            }
        }
        protected override void OnOpen()
        {
            // If no feature is available, the dialog is not shown, but execution continues. The
            // fields below are still filled in.
            if(!_featuresService.IsDbBackupAvailable && !_featuresService.IsFileBackupAvailable && !_featuresService.IsNetworkBackupAvailable)
            {
                Close();
                CancelOpen = true;
            }

            // Fields are assigned directly so that no setter side effects, such as writing
            // settings, run while the dialog opens.
            _showWelcomeWindow = _settingsService.ShowWelcomeWindow;            
            _isDbBackupAvailable = _featuresService.IsDbBackupAvailable;
            _isFileBackupAvailable = _featuresService.IsFileBackupAvailable;
            _isNetworkLocationBAvailable = _featuresService.IsNetworkBackupAvailable;

            // Priority is Files, then Databases, then network share: with file backup off and both
            // others on, Databases is preselected.
            if (_isFileBackupAvailable)
            {
                _backupWizardType = BackupWizardType.Files;
            }
                
            else if (_isDbBackupAvailable)
            {
                _backupWizardType = BackupWizardType.Databases;
            }
                
            else if (_isNetworkLocationBAvailable)
            {
                _backupWizardType = BackupWizardType.Smb;
            }

            // When no feature is available, Next stays disabled and _backupWizardType keeps
            // whatever value it already held.
            _nextEnabled = _isFileBackupAvailable || _isNetworkLocationBAvailable || _isDbBackupAvailable;
        }
        
    }
}
