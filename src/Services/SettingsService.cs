/*
 * Exposes per-user client settings, mostly as properties that read and write the injected
 * IServiceFacade's ProfileConfiguration directly. Auto-login flags go through the service
 * administrator's ProfilesManager, autostart through RegistryIBardSettingsProxy, and the computer
 * name and remote-logout flag through remote user settings fetched once and cached. SMB
 * credentials stay in memory until SaveSmbCredentials writes them to the credentials store. The
 * crypto-key methods raise SettingsChanged after each change. Inject must run before any member is
 * used.
 */
using System;
using System.Linq;
using IBard.Remote.Common;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using Unity;
using ServiceClientCommon;
using Utils;
using Utils.Helpers;
using Utils.Text;
using IBardCore;

namespace iBardWpfClient.Services
{
    public class SettingsService : ServiceBase
    {
        #region fields
        private OrdinaryCredentials _smbCredentials;
        IRemoteUserSettings _userSettings;
        private IServiceAdministrator _serviceAdministrator;
        private IServiceFacade _serviceFacade;

        private IUserActionsFacade _userActionsFacade;

        [InjectionMethodAttribute]
        public void Inject(IServiceAdministrator serviceAdministrator, IServiceFacade serviceFacade)
        {
            _serviceAdministrator = serviceAdministrator;
            _serviceFacade = serviceFacade;
            // UserActionsFacade is captured once, at injection time.
            _userActionsFacade = _serviceFacade.UserActionsFacade;
        }
        #endregion fields

        #region properties
        private IRemoteUserSettings UserSettings
        {
            // Fetched from the remote side on first use and then cached; the setters below update
            // this cached copy as well as the remote side.
            get { return _userSettings ?? (_userSettings = _userActionsFacade.GetRemoteUserSettings()); }
        }

        public bool AutoStartBackups
        {
            get { return _serviceFacade.ProfileConfiguration.AutoRestartBackups; }
            set { _serviceFacade.ProfileConfiguration.AutoRestartBackups = value; }
        }

        public bool ShowWelcomeWindow
        {
            get { return _serviceFacade.ProfileConfiguration.ShowWelcomeWindow; }
            set { _serviceFacade.ProfileConfiguration.ShowWelcomeWindow = value; }
        }

        public bool IsDefaultGuiProfile
        {
            get
            {
                // Looks up the default GUI user for the current Windows SID; with no default the
                // result is false, otherwise it is true only if that login equals the signed-in
                // one.
                IAuthCredentials cred = _serviceAdministrator.ProfilesManager.GetDefaultUser(WindowsPrincipalHelper.UserSid);
                if (cred == null)
                { return false; }
                return cred.Login == _serviceFacade.Credentials.Login;
            }
            set { _serviceAdministrator.ProfilesManager.SetAutoLoginGUI(_serviceFacade.Credentials.Login, _serviceFacade.Credentials.Sid, value); }
        }

        public bool IsDefaultProfile
        {
            // True if the current login appears anywhere among the service's default users.
            get { return _serviceAdministrator.ProfilesManager.GetDefaultUsers().Any(a => a.Login == _serviceFacade.Credentials.Login); }
            set { _serviceAdministrator.ProfilesManager.SetAutoLoginService(_serviceFacade.Credentials.Login, value); }
        }

        public bool IsAutostartEnabled
        {
            get { return RegistryIBardSettingsProxy.IsRunningAtStartup; }
            set { RegistryIBardSettingsProxy.IsRunningAtStartup = value; }
        }

        public int UploadLimit
        {
            get { return _serviceFacade.ProfileConfiguration.UploadLimit; }
            set { _serviceFacade.ProfileConfiguration.UploadLimit = value; }
        }

        public int DownloadLimit
        {
            get { return _serviceFacade.ProfileConfiguration.DownloadLimit; }
            set { _serviceFacade.ProfileConfiguration.DownloadLimit = value; }
        }

        public bool IsCryptoKeySet
        {
            get { return _serviceFacade.CryptingProperties.IsKeySet; }
        }

        public bool IsCryptoKeyRemembered
        {
            get { return _serviceFacade.CryptingProperties.IsPathRemembered; }
        }

        public string ComputerName
        {
            get { return UserSettings.ComputerName; }
            set { ChangeComputerName(value); }
        }

        public string DefaultBackupFolder
        {
            get { return _serviceFacade.ProfileConfiguration.DefaultBackupFolder; }
            set { _serviceFacade.ProfileConfiguration.DefaultBackupFolder = value; }
        }

        public string TempPath
        {
            get { return _serviceFacade.ProfileConfiguration.TemporaryPath; }
            set { _serviceFacade.ProfileConfiguration.TemporaryPath = value; }
        }

        public bool IsVSSEnabled
        {
            // Only UseVss reads as true, and setting false always writes Skip, so any other stored
            // action is replaced once the setter runs.
            get { return _serviceFacade.ProfileConfiguration.ActionWhenFileLocked == LockedFilesAction.UseVss; }
            set { _serviceFacade.ProfileConfiguration.ActionWhenFileLocked = value ? LockedFilesAction.UseVss : LockedFilesAction.Skip; }
        }

        public bool ForceVSSDefault
        {
            get { return _serviceFacade.ProfileConfiguration.ForceVSSByDefault; }
            set { _serviceFacade.ProfileConfiguration.ForceVSSByDefault = value; }
        }

        public bool EnableExplorerOverlays
        {
            get
            {
                return _serviceFacade.ProfileConfiguration.UseRichVisualStyles;
            }
            set {}
        }

        public bool AllowRemoteLogout
        {
            get { return UserSettings.AllowRemoteLogout; }
            // The cached settings are updated as well as the service, so the getter reflects the
            // change without fetching again.
            set
            {
                UserSettings.AllowRemoteLogout = value;
                _userActionsFacade.SetAllowRemoteLogout(value);
            }
        }

        public OrdinaryCredentials SmbCredentials
        {
            set { _smbCredentials = value; }
            get { return _smbCredentials; }
        }
        #endregion properties

        #region methods
        public void SaveSmbCredentials()
        {
            // With no in-memory credentials nothing is saved and the stored index is left as it
            // is.
            if (_smbCredentials == null)
                return;
            // -1 marks no stored credential. A stored index that still resolves is overwritten in
            // place; otherwise a new entry is saved and its long id is narrowed to int. With index
            // 3 and no entry 3, a new credential is saved and 3 is replaced by the returned id.
            if (_serviceFacade.ProfileConfiguration.SmbCredentialsIdx != -1
                && _serviceFacade.CredentialsStore.TryFindCredentials(_serviceFacade.ProfileConfiguration.SmbCredentialsIdx) != null)
            {
                _serviceFacade.CredentialsStore.SaveCredential(_smbCredentials, _serviceFacade.ProfileConfiguration.SmbCredentialsIdx);
                return;
            }
            long id = _serviceFacade.CredentialsStore.SaveCredential(_smbCredentials);
            _serviceFacade.ProfileConfiguration.SmbCredentialsIdx = (int)id;
        }

        public void LoadSmbCredentials()
        {
            // With index -1 the field keeps whatever it held; otherwise it is replaced by the
            // lookup result cast to OrdinaryCredentials.
            if (_serviceFacade.ProfileConfiguration.SmbCredentialsIdx != -1)
            {
                _smbCredentials = (OrdinaryCredentials)_serviceFacade.CredentialsStore.TryFindCredentials(_serviceFacade.ProfileConfiguration.SmbCredentialsIdx);
            }
        }

        private void ChangeComputerName(string computerName)
        {
            // Uses the IServiceFacade registered in ModelContainer, not the injected field, sends
            // the name with the machine SID, then updates the cached settings.
            IServiceFacade serviceFacade = ModelContainer.Resolve<IServiceFacade>();
            serviceFacade.UserActionsFacade.SetComputerName(WindowsPrincipalHelper.MachineSid, computerName);
            UserSettings.ComputerName = computerName;
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            _serviceFacade.ChangePassword(oldPassword, newPassword);
        }

        public void SaveCryptoKey(string keyPath, byte[] keyBytes, bool remember)
        {
            _serviceFacade.CryptingProperties.CreateNewKey(keyPath, keyBytes, remember);
            OnSettingsChanged();
        }

        public void LoadCryptoKey(string keyPath, bool remember)
        {
            _serviceFacade.CryptingProperties.ImportPublicKey(keyPath, remember);
            OnSettingsChanged();
        }

        public void ForgetCryptoKey()
        {
            // Deletes the stored key file path first, then resets the crypto properties, then
            // notifies listeners.
            _serviceFacade.CryptingProperties.DeletePathToAESKeyFile();
            _serviceFacade.CryptingProperties.Reset();
            OnSettingsChanged();
        }

        public bool IsPasswordCorrect(string password)
        {
            return RegularExpressions.IsPasswordCorrect(password);
        }
        #endregion methods

        #region events

        public event EventHandler SettingsChanged;

        private void OnSettingsChanged()
        {
            // Raised with null event args, and only by the three crypto-key methods.
            if (SettingsChanged != null) SettingsChanged(this, null);
        }

        #endregion
    }
}
