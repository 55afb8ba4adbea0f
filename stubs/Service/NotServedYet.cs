// Stand-in for the background service: the facade members not served yet. Each moves to the file of
// its area once it does its work on the service's state.
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.CSM;
using IBardHighLevel.UserActionsFacadeHelpers;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using ServiceClientCommon;

#pragma warning disable 67

namespace StandInService
{
    public partial class UserActionsFacade
    {







        public void SynchronizeNow(IBardLocalPath localPath, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }





















        public IUserProfile GetUserProfile()
        {
            throw new NotImplementedException();
        }

        public IPartnerProfile GetPartnerProfile()
        {
            throw new NotImplementedException();
        }

        public ILogOnReturnInformation GetLogOnReturnInformation()
        {
            throw new NotImplementedException();
        }

        public IURLs GetURLsByLang()
        {
            throw new NotImplementedException();
        }

        public IRemoteUserSettings GetRemoteUserSettings()
        {
            throw new NotImplementedException();
        }

        public void SetAllowRemoteLogout(bool allow)
        {
            throw new NotImplementedException();
        }

        public void SetComputerName(string machineSid, string computerName)
        {
            throw new NotImplementedException();
        }

        public IDailyNotificationsSetting GetDailyNotifications()
        {
            throw new NotImplementedException();
        }

        public bool UpdateDailyNotifications(IDailyNotificationsSetting setting)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IBackupNotificationsSetting> GetFileBackupNotifications(long taskId)
        {
            throw new NotImplementedException();
        }

        public bool UpdateFileBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IBackupNotificationsSetting> GetDatabaseBackupNotifications(long taskId)
        {
            throw new NotImplementedException();
        }

        public bool UpdateDatabaseBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings)
        {
            throw new NotImplementedException();
        }

        public IList<IBackupLog> GetFileBackupsLogs(long taskId)
        {
            throw new NotImplementedException();
        }

        public IList<IBackupLog> GetDatabaseBackupLogs(long taskId)
        {
            throw new NotImplementedException();
        }
    }

    public partial class UserQueriesFacade
    {










        public ISourceConnection CreateConnection(IBardLocalPath path, Credentials credentials)
        {
            throw new NotImplementedException();
        }

        public IRemoteDatabaseBackupDetails GetDatabaseBackupDetails(long backupInfoId)
        {
            throw new NotImplementedException();
        }






        public void RefreshAccountInfo()
        {
            throw new NotImplementedException();
        }
    }

    public partial class TaskManagementFacade
    {
        public IBardLocalPath DefaultTwoWayLocalPath { get { throw new NotImplementedException(); } }

        public event EventHandler<TasksInProgressChangedEventArgs> TasksInProgressChanged;

        public void AddDatabasesBackupTasks(List<string> databases, NewDBBackupParams parameters, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void AddFilesBackupTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, params IBardLocalPath[] localRoots)
        {
            throw new NotImplementedException();
        }

        public void AddFilesTwoWaySynchronizationTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, bool synchronizeContent, params IBardLocalPath[] localRoots)
        {
            throw new NotImplementedException();
        }

        public void AddNetworkLocationBackupTask(IFileSystemHandle remoteFolder, IBardLocalPath sourceLocation, NewNetworkLocationBackupParams parameters, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void RemoveBackupTasks(List<IBackupTask> tasks, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void UpdateTaskCredentials(ISynchronizationRoot task, OrdinaryCredentials credentials)
        {
            throw new NotImplementedException();
        }
    }

    public partial class SynchronizationDatabase
    {
        public ICollection<ISynchronizationRoot> GetRootElements()
        {
            throw new NotImplementedException();
        }

        public ISynchronizationRoot GetRootNode(IBardLocalPath localPath)
        {
            throw new NotImplementedException();
        }

        public FilterData GetDefaultFilter()
        {
            throw new NotImplementedException();
        }

        public IList<IScheduleDescriptor> GetSchedulesDescriptors()
        {
            throw new NotImplementedException();
        }

        public string GetScheduleName(long scheduleId)
        {
            throw new NotImplementedException();
        }

        public void SetFilter(ISynchronizationRoot root, long filterId)
        {
            throw new NotImplementedException();
        }

        public void UpdateCompression(ISynchronizationRoot root, bool compression)
        {
            throw new NotImplementedException();
        }

        public void UpdateForceVSS(ISynchronizationRoot root, bool forceVss)
        {
            throw new NotImplementedException();
        }

        public void UpdateTaskDatabaseID(ISynchronizationRoot root, long? databaseId)
        {
            throw new NotImplementedException();
        }

        public ProfiledItemsCollection<FilterData> GetAllFilters()
        {
            throw new NotImplementedException();
        }

        public FilterData CreateNewFilter(string name)
        {
            throw new NotImplementedException();
        }

        public void UpdateFilter(FilterData filter)
        {
            throw new NotImplementedException();
        }

        public void DeleteFilter(FilterData filter)
        {
            throw new NotImplementedException();
        }
    }

    public partial class CredentialsStore
    {
        public Credentials TryFindCredentials(int id)
        {
            throw new NotImplementedException();
        }

        public int SaveCredential(OrdinaryCredentials credentials, int? id)
        {
            throw new NotImplementedException();
        }

        public void DeleteCredentials(int id)
        {
            throw new NotImplementedException();
        }
    }

    public partial class ProfileConfiguration
    {
        public string DefaultBackupFolder { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public string TemporaryPath { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool ForceVSSByDefault { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public LockedFilesAction ActionWhenFileLocked { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool AutoRestartBackups { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool ShowWelcomeWindow { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int UploadLimit { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int DownloadLimit { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public int SmbCredentialsIdx { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        public bool UseRichVisualStyles { get { throw new NotImplementedException(); } }
    }

    public partial class AvailableFeatures
    {
        public IAccountDetails AccountDetails { get { throw new NotImplementedException(); } }

        public bool BackupAvailable { get { throw new NotImplementedException(); } }

        public bool EncryptionAvailable { get { throw new NotImplementedException(); } }

        public bool NetworkLocationAvailable { get { throw new NotImplementedException(); } }

        public int MaxScheduleAmount { get { throw new NotImplementedException(); } }

        public int VersionLimit { get { throw new NotImplementedException(); } }
    }

    public partial class CryptingProperties
    {
        public bool IsKeySet { get { throw new NotImplementedException(); } }

        public bool IsPathRemembered { get { throw new NotImplementedException(); } }

        public void CreateNewKey(string keyPath, byte[] key, bool rememberPath)
        {
            throw new NotImplementedException();
        }

        public void ImportPublicKey(string keyPath, bool rememberPath)
        {
            throw new NotImplementedException();
        }

        public void DeletePathToAESKeyFile()
        {
            throw new NotImplementedException();
        }

        public void Reset()
        {
            throw new NotImplementedException();
        }
    }

    public partial class PackageCompressionFeature
    {
        public bool IsEnabled { get { throw new NotImplementedException(); } }
    }

    public partial class SQLServerBackupFeature
    {
        public bool Enabled { get { throw new NotImplementedException(); } }

        public ISQLBackupConfiguration BackupConfiguration { get { throw new NotImplementedException(); } }

        public ISQLServerInfo SQLServerInfo { get { throw new NotImplementedException(); } }

        public IProfileConfiguration ProfileConfiguration { get { throw new NotImplementedException(); } }

        public void UpdateDatabaseBackupTask(IDatabaseBackupTask task, uint maxBackups)
        {
            throw new NotImplementedException();
        }

        public void RemoveDatabaseBackupTask(IDatabaseBackupTask task)
        {
            throw new NotImplementedException();
        }
    }

    public partial class ServiceFacade
    {
        public IAccount GetAccountInformation()
        {
            throw new NotImplementedException();
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        public string PrepareLogsPack()
        {
            throw new NotImplementedException();
        }

        public void SendLogsReport(string message)
        {
            throw new NotImplementedException();
        }
    }
}
