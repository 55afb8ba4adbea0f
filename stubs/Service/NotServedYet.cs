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
