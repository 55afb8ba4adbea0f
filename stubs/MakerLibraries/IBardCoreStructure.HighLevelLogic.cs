// Stand-in for the maker's facades of the service (IBardCoreStructure.HighLevelLogic): user actions, queries and backup tasks.
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.CSM;
using IBardHighLevel.UserActionsFacadeHelpers;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;

namespace IBardCoreStructure.HighLevelLogic
{
    /// <summary>What adding elements into a folder does with elements of the same name.</summary>
    public enum AddItemEffect
    {
        ItemsAdded,
        Overwrite
    }

    /// <summary>The verdict on a queued API task before it runs.</summary>
    public enum CheckTaskResult
    {
        Ok,
        NoErrors = Ok,
        CheckLater,
        UserNotLogged,
        Rejected,
        /// <summary>An expired task is a rejected task.</summary>
        TaskExpired = Rejected
    }

    [Serializable]
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    /// <summary>The options of new file backup (or two-way synchronization) tasks.</summary>
    [Serializable]
    public class NewFilesBackupParams
    {
        public NewFilesBackupParams(EncryptionType encryption, bool compress, bool forceVss, long? scheduleId, long filterId, bool synchronizeAfterAdding)
        {
            Encryption = encryption;
            Compress = compress;
            ForceVSS = forceVss;
            ScheduleId = scheduleId;
            FilterId = filterId;
            SynchronizeAfterAdding = synchronizeAfterAdding;
        }

        public EncryptionType Encryption { get; private set; }
        public bool Compress { get; private set; }
        public bool ForceVSS { get; private set; }
        public long? ScheduleId { get; private set; }
        public long FilterId { get; private set; }
        public bool SynchronizeAfterAdding { get; private set; }
    }

    /// <summary>The options of a new backup task of a network location (SMB share or FTP).</summary>
    [Serializable]
    public class NewNetworkLocationBackupParams : NewFilesBackupParams
    {
        public NewNetworkLocationBackupParams(EncryptionType encryption, bool compress, bool forceVss, long? scheduleId, long filterId,
            bool synchronizeAfterAdding, bool useCredentials, string userName, string password)
            : base(encryption, compress, forceVss, scheduleId, filterId, synchronizeAfterAdding)
        {
            UseCredentials = useCredentials;
            UserName = userName;
            Password = password;
        }

        public bool UseCredentials { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
    }

    public interface ITaskManagementFacade
    {
        /// <summary>The local folder of the default two-way synchronization, or null.</summary>
        IBardLocalPath DefaultTwoWayLocalPath { get; }

        event EventHandler<TasksInProgressChangedEventArgs> TasksInProgressChanged;

        void AddDatabasesBackupTasks(List<string> databases, NewDBBackupParams parameters, GuiProviderContext context);
        void AddDatabasesBackupTasksWithGUI(DBBackupData backupData, GuiProviderContext context);
        void AddFilesBackupTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, params IBardLocalPath[] localRoots);
        void AddFilesTwoWaySynchronizationTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, bool synchronizeContent, params IBardLocalPath[] localRoots);
        void AddNetworkLocationBackupTask(IFileSystemHandle remoteFolder, IBardLocalPath sourceLocation, NewNetworkLocationBackupParams parameters, GuiProviderContext context);
        void RemoveBackupTasks(List<IBackupTask> tasks, GuiProviderContext context);
        void UpdateTaskCredentials(ISynchronizationRoot task, OrdinaryCredentials credentials);
    }

    /// <summary>What the logon told about the user.</summary>
    public interface ILogOnReturnInformation
    {
        bool IsAdmin { get; }
    }

    public interface IUserActionsFacade
    {
        void CopyToIBard(IBardVisualRemotePath target, IBardLocalPath[] localPaths, AddItemEffect effect, RemoteFileDescription description,
            bool forceVss, GuiProviderContext context, Action copyEnqueued = null);
        void CreateFolder(InternalPath parent, string name, EncryptionType encryption);
        void CreateFolder(IBardVisualRemotePath parent, string name, EncryptionType encryption, GuiProviderContext context);
        bool RenameWithIBardWithGui(IBardLocalPath localPath, InternalPath element, string newName, GuiProviderContext context);
        void DeleteFromIBard(FolderChildrenIdsGroup elements, GuiProviderContext context);
        void Restore(IBardVisualRemotePath element, GuiProviderContext context);
        void Restore(IBardVisualRemotePath element, MountedLocalPath targetFolder, string targetName, GuiProviderContext context);
        void SynchronizeNow(IBardLocalPath localPath, GuiProviderContext context);

        void ShowProperties(InternalPath element, GuiProviderContext context);
        void ShowPermissions(InternalPath element, GuiProviderContext context);
        void ShowPreviousVersions(InternalPath element, GuiProviderContext context);
        void DownloadPreviousVersion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context);
        void DeletePreviousVerion(IBardVisualRemotePath element, IRemoteFileVersionData version, GuiProviderContext context);
        bool DeleteAllPreviousVersions(InternalPath element, GuiProviderContext context);
        void TurnOnVersionControl(InternalPath element, GuiProviderContext context);
        void TurnOffVersionControl(InternalPath element, GuiProviderContext context);

        void ShareFile(InternalPath element, GuiProviderContext context);
        void ShareFile(IBardVisualRemotePath element, string login, bool read, bool write, GuiProviderContext context);
        IShareElementActions GetSharingInfo(IBardVisualRemotePath element, GuiProviderContext context);
        List<ISharingPrivileges> GetSharingInsideUsers(IBardVisualRemotePath element);
        ISharingOutside ShareFileOutside(IBardVisualRemotePath element);
        ISharingOutside GetSharingOutside(IBardVisualRemotePath element);
        ISharingOutside EditSharingOutside(ISharingOutside sharing);
        void DeleteFileSharing(long sharingId);

        void SetFilePrivileges(IFileSystemHandle element, IFilePermissions permissions);
        void ChangeFileOwner(IFileSystemHandle element, string owner);

        IAvatar GetAvatar(string ssoUserHash, int size, DateTime? lastModified = null);
        IAvatar GetUserAvatar(int size, DateTime? lastModified = null);
        IUserProfile GetUserProfile();
        IPartnerProfile GetPartnerProfile();
        ILogOnReturnInformation GetLogOnReturnInformation();
        IURLs GetURLsByLang();
        IRemoteUserSettings GetRemoteUserSettings();
        void SetAllowRemoteLogout(bool allow);
        void SetComputerName(string machineSid, string computerName);

        IDailyNotificationsSetting GetDailyNotifications();
        bool UpdateDailyNotifications(IDailyNotificationsSetting setting);
        IEnumerable<IBackupNotificationsSetting> GetFileBackupNotifications(long taskId);
        bool UpdateFileBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings);
        IEnumerable<IBackupNotificationsSetting> GetDatabaseBackupNotifications(long taskId);
        bool UpdateDatabaseBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings);
        IList<IBackupLog> GetFileBackupsLogs(long taskId);
        IList<IBackupLog> GetDatabaseBackupLogs(long taskId);
    }

    public interface IUserQueriesFacade
    {
        IFileSystemHandle ObtainFileSystemHandle(IBardVisualRemotePath path);
        IFileSystemHandle ObtainFileSystemHandle(InternalPath path);
        IFileSystemHandle GetFileSystemHandle(IBardVisualRemotePath path);
        IFileSystemHandle GetUserRootHandle();
        IEnumerable<IRemoteFileVersionData> GetFileVersions(IBardVisualRemotePath path, GuiProviderContext context);
        IBardLocalPath GetLocalPath(IBardVisualRemotePath path);
        ISynchronizedElement GetSynchronizedElement(IBardVisualRemotePath path);
        string GetSynchronizedElementLocalPath(IBardVisualRemotePath path);
        bool IsSynchronized(IBardVisualRemotePath path);
        bool HasSynchronizedChildren(IBardVisualRemotePath path);

        /// <summary>A connection to the source of a local path (a drive, SMB share or FTP server).</summary>
        ISourceConnection CreateConnection(IBardLocalPath path, Credentials credentials = null);

        /// <summary>What the server keeps of the backups of a database (by its backup info id).</summary>
        IRemoteDatabaseBackupDetails GetDatabaseBackupDetails(long backupInfoId);

        IFilePermissions GetFilePermissions(IFileSystemHandle element);
        ICollection<string> GetAccountGroups();
        ICollection<string> GetAccountSubusers();
        void RefreshAccountGroups();
        void RefreshAccountSubusers();
        void RefreshAccountInfo();
    }
}
