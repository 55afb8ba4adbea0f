/*
 * On open, the page copies the profile's backup values from SettingsService into its own
 * properties, and the view edits these copies. SaveCommand writes them back. The SMB credentials
 * are loaded explicitly before they are read and saved explicitly after they are set. The folder
 * command opens the remote folder picker and copies the chosen path only when the picker ends with
 * Ok.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Windows;
using Unity;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
    /// <summary>
    /// Settings page for backups: the default backup folder, the use of shadow copies (VSS) for
    /// locked files and the credentials used for network (SMB) locations. The values are written
    /// to the profile only on save.
    /// </summary>
    internal class BackupSettingsVM : BaseViewModel
    {
        private string _defaultBackupFolder;
        private bool _isVSSEnabled;
        private bool _forceVSSDefault;
        private string _smbUser;
        private string _smbPassword;
        private ICommand _saveCommand;
        private ICommand _selectBackupFolderCommand;
        /// <summary>
        /// Set by Inject; OnOpen and SaveSettings both use it, so injection must happen before the
        /// page opens.
        /// </summary>
        private SettingsService _settingsService;

        [InjectionMethod]
        public void Inject(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public string DefaultBackupFolder
        {
            get { return _defaultBackupFolder; }
            set { Set(() => DefaultBackupFolder, ref _defaultBackupFolder, value); }
        }

        public bool IsVSSEnabled
        {
            get { return _isVSSEnabled; }
            set { Set(() => IsVSSEnabled, ref _isVSSEnabled, value); }
        }

        public bool ForceVSSDefault
        {
            get { return _forceVSSDefault; }
            set { Set(() => ForceVSSDefault, ref _forceVSSDefault, value); }
        }

        public string SmbUser
        {
            get { return _smbUser; }
            set { Set(() => SmbUser, ref _smbUser, value); }
        }

        public string SmbPassword
        {
            get { return _smbPassword; }
            set { Set(() => SmbPassword, ref _smbPassword, value); }
        }

        public ICommand SaveCommand
        {
            get { return LazyInit(ref _saveCommand, () => new RelayCommand(SaveSettings)); }
        }

        public ICommand SelectBackupFolderCommand
        {
            get { return LazyInit(ref _selectBackupFolderCommand, () => new RelayCommand(SelectBackupFolder)); }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            DefaultBackupFolder = _settingsService.DefaultBackupFolder;
            IsVSSEnabled = _settingsService.IsVSSEnabled;
            ForceVSSDefault = _settingsService.ForceVSSDefault;
            // SmbCredentials is read only after this load, so the page shows what the store holds
            // at the moment it opens.
            _settingsService.LoadSmbCredentials();
            var credentials = _settingsService.SmbCredentials;
            // With no stored credentials both fields become null, which leaves the user box empty;
            // saving with that empty user then skips the credentials.
            SmbUser = credentials != null ? credentials.User : null;
            SmbPassword = credentials != null ? credentials.Password : null;
        }

        /// <summary>
        /// Credentials are stored only when a user name is given.
        /// </summary>
        private void SaveSettings()
        {
            _settingsService.DefaultBackupFolder = DefaultBackupFolder;
            _settingsService.IsVSSEnabled = IsVSSEnabled;
            _settingsService.ForceVSSDefault = ForceVSSDefault;
            // A null or empty user skips both storing steps, so clearing the user box leaves the
            // stored credentials as they were rather than removing them.
            if (!string.IsNullOrEmpty(SmbUser))
            {
                // The password goes in as typed, so a user such as "backup" with an empty password
                // is stored with that empty password.
                _settingsService.SmbCredentials = new OrdinaryCredentials(SmbUser, SmbPassword);
                // Assigning SmbCredentials and saving them are separate steps; the save must
                // follow the assignment to persist the new pair.
                _settingsService.SaveSmbCredentials();
            }
        }

        /// <summary>
        /// The default backup folder is a remote folder, chosen in the remote folder dialog.
        /// </summary>
        private void SelectBackupFolder()
        {
            var dialog = VMContainer.Resolve<RemoteContentWindowVM>();
            // FolderSelectionOnly opens the picker for choosing a folder alone, with no backup,
            // copy or sync action attached.
            dialog.RemoteAction = RemoteContentAction.FolderSelectionOnly;
            dialog.OpenDialog();
            // On cancel the folder stays as it was; an Ok changes only this page's copy, which
            // reaches the profile on the next save.
            if (dialog.DialogResult == OkCancelDialogResult.Ok)
            {
                DefaultBackupFolder = dialog.SelectedPath;
            }
        }
    }
}
