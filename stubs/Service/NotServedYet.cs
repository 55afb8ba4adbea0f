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
