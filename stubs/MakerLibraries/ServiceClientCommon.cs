// Stand-in for the maker's ServiceClientCommon: the service's administrator and per-user facade as the client sees them.
using System;
using System.Collections.Generic;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.Reporting;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.Proxy;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;

namespace ServiceClientCommon
{
    public enum DownloaderState
    {
        NeverChecked,
        Waiting,
        NoNewerVersionAvailable,
        NewerVersionAvailable,
        NewVersionDownloaded
    }

    /// <summary>What the updater of the service knows about new versions.</summary>
    [Serializable]
    public class AutoupdaterState
    {
        public AutoupdaterState()
        {
            DownloaderState = DownloaderState.NeverChecked;
        }

        public DownloaderState DownloaderState { get; set; }

        /// <summary>Percent of the new version downloaded.</summary>
        public int DownloadProgress { get; set; }

        /// <summary>The newest version known, or null.</summary>
        public Version NewestVersion { get; set; }
    }

    public interface IAutoUpdaterService
    {
        bool AutoDownloadNewVersion { get; set; }
        AutoupdaterState AutoUpdaterState { get; }

        /// <summary>The installer of the downloaded version, relative to the installation folder.</summary>
        string MajorVersionPath { get; }

        void CheckAndDownloadNow();
    }

    /// <summary>The saved logon profiles of the Windows users of this machine.</summary>
    public interface IProfilesManager
    {
        /// <summary>The profile that logs on automatically for the Windows user, or null.</summary>
        IAuthCredentials GetDefaultUser(string sid);

        /// <summary>The profiles that the service logs on with itself.</summary>
        IEnumerable<IAuthCredentials> GetDefaultUsers();

        IList<IAuthCredentials> GetProfiles(string sid);
        void RemoveCredentialsByLogin(string login, string sid, bool removeServiceLogon);
        void SetAutoLoginGUI(string login, string sid, bool autoLogin);
        void SetAutoLoginService(string login, bool autoLogin);
    }

    /// <summary>Data that does not depend on a logged user.</summary>
    public interface IStaticDataProvider
    {
        IURLs GetUrlsByLang();
    }

    /// <summary>The settings of the logged user's profile.</summary>
    public interface IProfileConfiguration
    {
        string DefaultBackupFolder { get; set; }
        string TemporaryPath { get; set; }
        bool ForceVSSByDefault { get; set; }
        LockedFilesAction ActionWhenFileLocked { get; set; }
        bool AutoRestartBackups { get; set; }
        bool ShowWelcomeWindow { get; set; }

        /// <summary>Kilobytes per second; 0 means no limit.</summary>
        int UploadLimit { get; set; }

        /// <summary>Kilobytes per second; 0 means no limit.</summary>
        int DownloadLimit { get; set; }

        /// <summary>The id of the stored SMB credentials, or -1.</summary>
        int SmbCredentialsIdx { get; set; }

        bool UseRichVisualStyles { get; }
    }

    /// <summary>What the account's plan offers.</summary>
    public interface IAvailableFeatures
    {
        IAccountDetails AccountDetails { get; }
        bool BackupAvailable { get; }
        bool EncryptionAvailable { get; }
        bool NetworkLocationAvailable { get; }
        int MaxScheduleAmount { get; }

        /// <summary>How many previous versions of a file are kept; 0 means none.</summary>
        int VersionLimit { get; }
    }

    /// <summary>The user's encryption key.</summary>
    public interface ICryptingProperties
    {
        bool IsKeySet { get; }
        bool IsPathRemembered { get; }
        void CreateNewKey(string keyPath, byte[] key, bool rememberPath);
        void ImportPublicKey(string keyPath, bool rememberPath);
        void DeletePathToAESKeyFile();
        void Reset();
    }

    /// <summary>Finds the GUI that a request is meant for.</summary>
    public interface IGuiDispatcher
    {
        IGuiProvider GetGui(GuiProviderContext context);
    }

    public interface IPackageCompressionFeature
    {
        bool IsEnabled { get; }
    }

    /// <summary>The service as seen by one logged user.</summary>
    public interface IServiceFacade
    {
        IAuthCredentials Credentials { get; }

        /// <summary>Names the logged user in log entries.</summary>
        string LoggedUserContext { get; }

        IUserActionsFacade UserActionsFacade { get; }
        IUserQueriesFacade UserQueriesFacade { get; }
        ITaskManagementFacade TaskManagementFacade { get; }
        ISynchronizationManager BackgroundSynchronization { get; }
        IScheduler ScheduleFacade { get; }
        ISynchronizationDatabase SynchronizationDatabase { get; }
        ISQLServerBackupFeature SQLServerBackup { get; }
        ICredentialsStore CredentialsStore { get; }
        IProfileConfiguration ProfileConfiguration { get; }
        IAvailableFeatures AvailableFeatures { get; }
        ICryptingProperties CryptingProperties { get; }
        IPackageCompressionFeature PackageCompressionFeature { get; }
        IGuiDispatcher GuiDispatcher { get; }
        ITransferSession UploadSession { get; }
        ITransferSession DownloadSession { get; }

        IAccount GetAccountInformation();

        /// <summary>The address of a regulation the user has not accepted yet, or null.</summary>
        string CheckRegulations();

        void ChangePassword(string oldPassword, string newPassword);

        /// <summary>Packs the logs into an archive and returns its path.</summary>
        string PrepareLogsPack();

        void SendLogsReport(string message);

        /// <summary>Registers the GUI of this user (in one process).</summary>
        void RegisterProvider(IGuiProvider provider);

        /// <summary>Registers the GUI of this user by the URL of its IGuiServiceProvider.</summary>
        void RegisterProvider(string guiServiceProviderUrl);

        void UnRegisterProvider(IGuiProvider provider);
    }

    /// <summary>The service as a whole: logon, profiles, paths and updates.</summary>
    public interface IServiceAdministrator
    {
        bool SingleProcess { get; }
        string UserDataDirectory { get; }
        string TempDirectory { get; }
        string CurrrentUserDirectory { get; }
        string SharedDataDirectory { get; }
        IProxyProperties ProxyProperties { get; set; }
        IProfilesManager ProfilesManager { get; }
        IStaticDataProvider StaticDataProvider { get; }
        IAutoUpdaterService AutoUpdaterService { get; }

        /// <summary>Starts a logon; sidToLogout names a computer whose session is ended to make room.</summary>
        IAsyncResult BeginLogon(IAuthCredentials credentials, string sidToLogout, bool saveCredentials, AsyncCallback callback, object state);

        /// <summary>The facade of the logged user; throws what made the logon fail.</summary>
        IServiceFacade EndLogin(IAsyncResult result);

        /// <summary>The facade of the user logged with the profile hash or SID, or null.</summary>
        IServiceFacade FindLoggedUser(string userHash);

        /// <summary>The facade of the logged user of the Windows user (SID) whose GUI runs, or null.</summary>
        IServiceFacade FindLoggedUserWithGUI(string userSid);

        void SendReport(string message, LogCollection logs);
        void RequestRestart();
    }
}
