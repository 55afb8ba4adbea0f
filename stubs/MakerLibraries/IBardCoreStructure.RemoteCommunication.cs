// Stand-in for the maker's account data from the server (IBardCoreStructure.RemoteCommunication): account, sharing, notifications, links.
using System;
using System.Collections.Generic;

namespace IBardCoreStructure.RemoteCommunication
{
    public interface IAuthCredentials : IEquatable<IAuthCredentials>
    {
        string Login { get; }

        /// <summary>The SID of the Windows user that the credentials belong to.</summary>
        string Sid { get; }
    }

    /// <summary>Credentials typed in by the user.</summary>
    [Serializable]
    public class PlainAuthCredentials : IAuthCredentials
    {
        public PlainAuthCredentials(string login, string sid, char[] password)
        {
            Login = login;
            Sid = sid;
            Password = password;
        }

        public string Login { get; private set; }
        public string Sid { get; private set; }
        public char[] Password { get; private set; }

        public bool Equals(IAuthCredentials other)
        {
            return other != null && string.Equals(Login, other.Login, StringComparison.OrdinalIgnoreCase) && Sid == other.Sid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IAuthCredentials);
        }

        public override int GetHashCode()
        {
            return (Login ?? string.Empty).ToUpperInvariant().GetHashCode() ^ (Sid ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>The space of the account, in bytes.</summary>
    public interface IAccount : IEquatable<IAccount>
    {
        long TotalSpace { get; }
        long UsedSpace { get; }
        long ReversedSize { get; }
    }

    /// <summary>What the account's plan allows.</summary>
    public interface IAccountDetails
    {
        bool CanNotifyByEmail { get; }
        bool CanNotifyBySms { get; }
        bool CanNotifyDailyByEmail { get; }
        bool CanNotifyDailyBySms { get; }
        bool CanNotifyPartner { get; }
        bool? CompanyLogoAvailable { get; }
        long? DbBackupTasksLeft { get; }
        long? SharingLinksLeft { get; }
        bool? SharingPasswordAvailable { get; }
        bool? SharingExpirationDateAvailable { get; }
    }

    public interface IBackupLog
    {
        DateTime BackupCreationTime { get; }
    }

    public interface IBackupNotificationsSetting
    {
        long TaskId { get; set; }
        long DbId { get; set; }
        int TaskType { get; set; }
        int TaskTime { get; set; }
        bool IsEmailNotification { get; set; }
        bool IsSmsNotification { get; set; }
    }

    [Serializable]
    public class BackupNotificationsSetting : IBackupNotificationsSetting
    {
        public long TaskId { get; set; }
        public long DbId { get; set; }
        public int TaskType { get; set; }
        public int TaskTime { get; set; }
        public bool IsEmailNotification { get; set; }
        public bool IsSmsNotification { get; set; }
    }

    public interface IDailyNotificationsSetting
    {
        bool IsDailyNotificationByEmail { get; set; }
        bool IsDailyNotificationBySms { get; set; }
        bool NotifyPartner { get; set; }
    }

    [Serializable]
    public class DailyNotificationsSetting : IDailyNotificationsSetting
    {
        public bool IsDailyNotificationByEmail { get; set; }
        public bool IsDailyNotificationBySms { get; set; }
        public bool NotifyPartner { get; set; }
    }

    public interface IPartnerProfile
    {
        string Email { get; }
        string NameAndSurname { get; }
    }

    public interface IUserProfile
    {
        bool HasPartner { get; }
    }

    /// <summary>One stored backup of a database on the server.</summary>
    public interface IRemoteDatabaseFileData
    {
    }

    public interface IRemoteDatabaseBackupDetails
    {
        int MaxBackupsNumber { get; }
        ICollection<IRemoteDatabaseFileData> DatabaseBackupFiles { get; }
    }

    /// <summary>One stored version of a remote file.</summary>
    public interface IRemoteFileVersionData
    {
        /// <summary>True for the current version of the file (not a previous one).</summary>
        bool IsMainVersion { get; }

        long Size { get; }
        DateTime LocalModificationDate { get; }
        DateTime ServerCreationDate { get; }
    }

    /// <summary>Settings of this computer kept on the server.</summary>
    public interface IRemoteUserSettings
    {
        string ComputerName { get; set; }
        bool AllowRemoteLogout { get; set; }
    }

    /// <summary>A public link to a remote element.</summary>
    public interface ISharingOutside
    {
        long SharingId { get; }
        string SharingLink { get; }
        DateTime? ExpirationDate { get; set; }
        bool IsPasswordSet { get; set; }
        bool HasPasswordChanged { get; set; }
        string Password { get; set; }
    }

    /// <summary>What another user may do with a shared element.</summary>
    public interface ISharingPrivileges
    {
        string UserLogin { get; }
        bool ReadPrivilege { get; }
        bool WritePrivilege { get; }
    }

    /// <summary>A user of the account's organisation, as found by a search.</summary>
    public interface IUser
    {
        string Login { get; }
        string City { get; }
    }

    /// <summary>A message from the server for the user.</summary>
    public interface IUserMessage
    {
        bool HasMessage { get; }
    }

    /// <summary>Web addresses for the current language.</summary>
    public interface IURLs
    {
        string CreateAccountURL { get; }
        string PasswordRecoveryURL { get; }
        string HelpURL { get; }
        string FAQURL { get; }
        string Pricing { get; }
        string UpgradeAccountType { get; }
        string ToSQLServerAdditionsLinksURL { get; }
        string VssErrorMoreInfoFaqURL { get; }
    }
}
