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
        public void CopyToIBard(IBardVisualRemotePath target, IBardLocalPath[] localPaths, AddItemEffect effect, RemoteFileDescription description, bool forceVss, GuiProviderContext context, Action copyEnqueued)
        {
            throw new NotImplementedException();
        }

        public void CreateFolder(InternalPath parent, string name, EncryptionType encryption)
        {
            throw new NotImplementedException();
        }

        public void CreateFolder(IBardVisualRemotePath parent, string name, EncryptionType encryption, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public bool RenameWithIBardWithGui(IBardLocalPath localPath, InternalPath element, string newName, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void DeleteFromIBard(FolderChildrenIdsGroup elements, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void Restore(IBardVisualRemotePath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void Restore(IBardVisualRemotePath element, MountedLocalPath targetFolder, string targetName, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void SynchronizeNow(IBardLocalPath localPath, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void ShowProperties(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void ShowPermissions(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void ShowPreviousVersions(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void DownloadPreviousVersion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void DeletePreviousVerion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public bool DeleteAllPreviousVersions(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void TurnOnVersionControl(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void TurnOffVersionControl(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void ShareFile(InternalPath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public void ShareFile(IBardVisualRemotePath element, string login, bool read, bool write, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public IShareElementActions GetSharingInfo(IBardVisualRemotePath element, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public List<ISharingPrivileges> GetSharingInsideUsers(IBardVisualRemotePath element)
        {
            throw new NotImplementedException();
        }

        public ISharingOutside ShareFileOutside(IBardVisualRemotePath element)
        {
            throw new NotImplementedException();
        }

        public ISharingOutside GetSharingOutside(IBardVisualRemotePath element)
        {
            throw new NotImplementedException();
        }

        public ISharingOutside EditSharingOutside(ISharingOutside sharing)
        {
            throw new NotImplementedException();
        }

        public void DeleteFileSharing(long sharingId)
        {
            throw new NotImplementedException();
        }

        public void SetFilePrivileges(IFileSystemHandle element, IFilePermissions permissions)
        {
            throw new NotImplementedException();
        }

        public void ChangeFileOwner(IFileSystemHandle element, string owner)
        {
            throw new NotImplementedException();
        }

        public IAvatar GetAvatar(string ssoUserHash, int size, DateTime? lastModified)
        {
            throw new NotImplementedException();
        }

        public IAvatar GetUserAvatar(int size, DateTime? lastModified)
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
        public IFileSystemHandle ObtainFileSystemHandle(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public IFileSystemHandle ObtainFileSystemHandle(InternalPath path)
        {
            throw new NotImplementedException();
        }

        public IFileSystemHandle GetFileSystemHandle(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public IFileSystemHandle GetUserRootHandle()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IRemoteFileVersionData> GetFileVersions(IBardVisualRemotePath path, GuiProviderContext context)
        {
            throw new NotImplementedException();
        }

        public IBardLocalPath GetLocalPath(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public ISynchronizedElement GetSynchronizedElement(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public string GetSynchronizedElementLocalPath(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public bool IsSynchronized(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public bool HasSynchronizedChildren(IBardVisualRemotePath path)
        {
            throw new NotImplementedException();
        }

        public ISourceConnection CreateConnection(IBardLocalPath path, Credentials credentials)
        {
            throw new NotImplementedException();
        }

        public IRemoteDatabaseBackupDetails GetDatabaseBackupDetails(long backupInfoId)
        {
            throw new NotImplementedException();
        }

        public IFilePermissions GetFilePermissions(IFileSystemHandle element)
        {
            throw new NotImplementedException();
        }

        public ICollection<string> GetAccountGroups()
        {
            throw new NotImplementedException();
        }

        public ICollection<string> GetAccountSubusers()
        {
            throw new NotImplementedException();
        }

        public void RefreshAccountGroups()
        {
            throw new NotImplementedException();
        }

        public void RefreshAccountSubusers()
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
    }
}
