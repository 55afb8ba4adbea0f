// Stand-in for the background service: the settings of an account and of this computer, the account's plan, its encryption key, password changes, logs and problem reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IBardCore;
using IBardCoreStructure.FunctionalSubsystems.Reporting;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.Exceptions;
using IBardCoreStructure.RemoteCommunication.Exceptions.CryptoExceptions;
using Utils;

namespace StandInService
{
    /// <summary>
    /// The account's plan (its purchase): unpaid, nothing is offered; only a test's own call sets a feature.
    /// The data objects that the client gets are held by reference: the client's process does not
    /// load this assembly, so it could not read a copy of them.
    /// </summary>
    public class AccountPlan : ServiceObject, IAccountDetails
    {
        public bool BackupAvailable { get; set; }
        public bool EncryptionAvailable { get; set; }
        public bool NetworkLocationAvailable { get; set; }
        public bool Compression { get; set; }
        public int MaxScheduleAmount { get; set; }
        public int VersionLimit { get; set; }
        public bool CanNotifyByEmail { get; set; }
        public bool CanNotifyBySms { get; set; }
        public bool CanNotifyDailyByEmail { get; set; }
        public bool CanNotifyDailyBySms { get; set; }
        public bool CanNotifyPartner { get; set; }
        public bool? CompanyLogoAvailable { get; set; }
        public long? DbBackupTasksLeft { get; set; }
        public long? SharingLinksLeft { get; set; }
        public bool? SharingPasswordAvailable { get; set; }
        public bool? SharingExpirationDateAvailable { get; set; }
    }

    public class AccountProfile : ServiceObject, IUserProfile, IPartnerProfile, ILogOnReturnInformation
    {
        public bool HasPartner { get { return Email != null; } }
        public string Email { get; set; }
        public string NameAndSurname { get; set; }
        public bool IsAdmin { get; set; }
    }

    /// <summary>The settings of this computer as the client gets them: a copy.</summary>
    public class RemoteUserSettings : ServiceObject, IRemoteUserSettings
    {
        public string ComputerName { get; set; }
        public bool AllowRemoteLogout { get; set; }
    }

    public partial class Account
    {
        private readonly AccountPlan _plan = new AccountPlan();
        private AccountProfile _profile = new AccountProfile();

        public AccountPlan Plan { get { return _plan; } }
        public AccountProfile Profile { get { return _profile; } }
        public ProfileSettings Settings { get; private set; }
        public DailyNotificationsSetting DailyNotifications { get; set; }

        /// <summary>Names of this account's computers, by machine SID.</summary>
        public Dictionary<string, string> ComputerNames { get; private set; }

        public bool AllowRemoteLogout { get; set; }
        public byte[] Key { get; set; }
        public string KeyPath { get; set; }

        /// <summary>Reads the settings, partner and notifications of the account's seed element.</summary>
        public static void LoadSettings(Account account, XElement element)
        {
            XElement partner = element.Element("partner");
            account._profile = new AccountProfile
            {
                IsAdmin = (bool?)element.Attribute("admin") ?? false,
                Email = partner == null ? null : (string)partner.Attribute("email"),
                NameAndSurname = partner == null ? null : (string)partner.Attribute("name")
            };
            XElement settings = element.Element("settings") ?? new XElement("settings");
            account.Settings = new ProfileSettings
            {
                DefaultBackupFolder = (string)settings.Attribute("defaultBackupFolder") ?? account.Root.FullPath,
                TemporaryPath = (string)settings.Attribute("tempPath") ?? string.Empty,
                ForceVSSByDefault = (bool?)settings.Attribute("forceVss") ?? false,
                ActionWhenFileLocked = (LockedFilesAction)Enum.Parse(typeof(LockedFilesAction), (string)settings.Attribute("lockedFiles") ?? "Skip"),
                AutoRestartBackups = (bool?)settings.Attribute("autoRestartBackups") ?? false,
                ShowWelcomeWindow = (bool?)settings.Attribute("showWelcome") ?? true,
                UploadLimit = (int?)settings.Attribute("uploadLimit") ?? 0,
                DownloadLimit = (int?)settings.Attribute("downloadLimit") ?? 0,
                SmbCredentialsIdx = -1,
                UseRichVisualStyles = (bool?)settings.Attribute("overlays") ?? true
            };
            account.AllowRemoteLogout = (bool?)settings.Attribute("allowRemoteLogout") ?? false;
            account.ComputerNames = new Dictionary<string, string>();
            XElement daily = element.Element("dailyNotifications");
            account.DailyNotifications = new DailyNotificationsSetting
            {
                IsDailyNotificationByEmail = daily != null && ((bool?)daily.Attribute("email") ?? false),
                IsDailyNotificationBySms = daily != null && ((bool?)daily.Attribute("sms") ?? false),
                NotifyPartner = daily != null && ((bool?)daily.Attribute("partner") ?? false)
            };
        }
    }

    public class ProfileSettings
    {
        public string DefaultBackupFolder { get; set; }
        public string TemporaryPath { get; set; }
        public bool ForceVSSByDefault { get; set; }
        public LockedFilesAction ActionWhenFileLocked { get; set; }
        public bool AutoRestartBackups { get; set; }
        public bool ShowWelcomeWindow { get; set; }
        public int UploadLimit { get; set; }
        public int DownloadLimit { get; set; }
        public int SmbCredentialsIdx { get; set; }
        public bool UseRichVisualStyles { get; set; }
    }

    public partial class UserActionsFacade
    {
        public IUserProfile GetUserProfile()
        {
            return Account.Profile;
        }

        public IPartnerProfile GetPartnerProfile()
        {
            return Account.Profile.HasPartner ? Account.Profile : null;
        }

        public ILogOnReturnInformation GetLogOnReturnInformation()
        {
            return Account.Profile;
        }

        public IURLs GetURLsByLang()
        {
            return Owner.Administrator.Data.Urls;
        }

        /// <summary>The settings of the computer the service runs on.</summary>
        public IRemoteUserSettings GetRemoteUserSettings()
        {
            lock (Account.ComputerNames)
            {
                string name;
                Account.ComputerNames.TryGetValue(Utils.Helpers.WindowsPrincipalHelper.MachineSid, out name);
                return new RemoteUserSettings { ComputerName = name, AllowRemoteLogout = Account.AllowRemoteLogout };
            }
        }

        public void SetAllowRemoteLogout(bool allow)
        {
            Account.AllowRemoteLogout = allow;
            Owner.Administrator.Report(string.Format("remote logout {0} for {1}", allow ? "allowed" : "refused", Account.Login));
        }

        public void SetComputerName(string machineSid, string computerName)
        {
            lock (Account.ComputerNames)
            {
                Account.ComputerNames[machineSid] = computerName;
            }
            Owner.Administrator.Report(string.Format("computer {0} of {1} named {2}", machineSid, Account.Login, computerName));
        }

        public IDailyNotificationsSetting GetDailyNotifications()
        {
            DailyNotificationsSetting setting = Account.DailyNotifications;
            return new DailyNotificationsSetting
            {
                IsDailyNotificationByEmail = setting.IsDailyNotificationByEmail,
                IsDailyNotificationBySms = setting.IsDailyNotificationBySms,
                NotifyPartner = setting.NotifyPartner
            };
        }

        /// <summary>A notification that the plan does not offer is refused (false), and nothing is stored.</summary>
        public bool UpdateDailyNotifications(IDailyNotificationsSetting setting)
        {
            AccountPlan plan = Account.Plan;
            if ((setting.IsDailyNotificationByEmail && !plan.CanNotifyDailyByEmail) || (setting.IsDailyNotificationBySms && !plan.CanNotifyDailyBySms)
                || (setting.NotifyPartner && !plan.CanNotifyPartner))
            {
                return false;
            }
            Account.DailyNotifications = new DailyNotificationsSetting
            {
                IsDailyNotificationByEmail = setting.IsDailyNotificationByEmail,
                IsDailyNotificationBySms = setting.IsDailyNotificationBySms,
                NotifyPartner = setting.NotifyPartner
            };
            Owner.Administrator.Report(string.Format("daily notifications of {0}: e-mail {1}, SMS {2}, partner {3}", Account.Login,
                setting.IsDailyNotificationByEmail, setting.IsDailyNotificationBySms, setting.NotifyPartner));
            return true;
        }
    }

    public partial class ProfileConfiguration
    {
        private ProfileSettings Settings
        {
            get { return Account.Settings; }
        }

        public string DefaultBackupFolder { get { return Settings.DefaultBackupFolder; } set { Settings.DefaultBackupFolder = value; } }

        public string TemporaryPath { get { return Settings.TemporaryPath; } set { Settings.TemporaryPath = value; } }

        public bool ForceVSSByDefault { get { return Settings.ForceVSSByDefault; } set { Settings.ForceVSSByDefault = value; } }

        public LockedFilesAction ActionWhenFileLocked { get { return Settings.ActionWhenFileLocked; } set { Settings.ActionWhenFileLocked = value; } }

        public bool AutoRestartBackups { get { return Settings.AutoRestartBackups; } set { Settings.AutoRestartBackups = value; } }

        public bool ShowWelcomeWindow { get { return Settings.ShowWelcomeWindow; } set { Settings.ShowWelcomeWindow = value; } }

        public int UploadLimit { get { return Settings.UploadLimit; } set { Settings.UploadLimit = value; } }

        public int DownloadLimit { get { return Settings.DownloadLimit; } set { Settings.DownloadLimit = value; } }

        public int SmbCredentialsIdx { get { return Settings.SmbCredentialsIdx; } set { Settings.SmbCredentialsIdx = value; } }

        public bool UseRichVisualStyles { get { return Settings.UseRichVisualStyles; } }
    }

    public partial class AvailableFeatures
    {
        public IAccountDetails AccountDetails { get { return Account.Plan; } }

        public bool BackupAvailable { get { return Account.Plan.BackupAvailable; } }

        public bool EncryptionAvailable { get { return Account.Plan.EncryptionAvailable; } }

        public bool NetworkLocationAvailable { get { return Account.Plan.NetworkLocationAvailable; } }

        public int MaxScheduleAmount { get { return Account.Plan.MaxScheduleAmount; } }

        public int VersionLimit { get { return Account.Plan.VersionLimit; } }
    }

    public partial class PackageCompressionFeature
    {
        public bool IsEnabled { get { return Account.Plan.Compression; } }
    }

    /// <summary>The key is kept in memory for the session; the path of its file only when the user wants it remembered.</summary>
    public partial class CryptingProperties
    {
        private const int KeyLength = 32;

        public bool IsKeySet { get { return Account.Key != null; } }

        public bool IsPathRemembered { get { return Account.KeyPath != null; } }

        public void CreateNewKey(string keyPath, byte[] key, bool rememberPath)
        {
            if (key == null || key.Length != KeyLength)
            {
                throw new CryptoFileException("A key has " + KeyLength + " bytes.");
            }
            try
            {
                File.WriteAllBytes(keyPath, key);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                throw new CryptoFileException(ex.Message);
            }
            Use(keyPath, key, rememberPath, "created");
        }

        public void ImportPublicKey(string keyPath, bool rememberPath)
        {
            byte[] key;
            try
            {
                key = File.ReadAllBytes(keyPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                throw new CryptoFileException(ex.Message);
            }
            if (key.Length != KeyLength)
            {
                throw new CryptoFileException("Not a key file: " + keyPath);
            }
            Use(keyPath, key, rememberPath, "loaded");
        }

        public void DeletePathToAESKeyFile()
        {
            Account.KeyPath = null;
        }

        public void Reset()
        {
            Account.Key = null;
            Owner.Administrator.Report("encryption key forgotten for " + Account.Login);
        }

        private void Use(string keyPath, byte[] key, bool rememberPath, string how)
        {
            Account.Key = key;
            Account.KeyPath = rememberPath ? Path.GetFullPath(keyPath) : null;
            Owner.Administrator.Report(string.Format("encryption key {0} for {1}: {2}", how, Account.Login, keyPath));
        }
    }

    public partial class ServiceFacade
    {
        public void ChangePassword(string oldPassword, string newPassword)
        {
            if (oldPassword != Account.Password)
            {
                throw new ChangePasswordException(Language.Resource.PSF_CurrentPasswordIncorrect);
            }
            Account.Password = newPassword;
            lock (Administrator.Data.Profiles)
            {
                foreach (SavedProfile profile in Administrator.Data.Profiles.Where(p => string.Equals(p.Login, Account.Login, StringComparison.OrdinalIgnoreCase)))
                {
                    profile.Password = newPassword;
                }
            }
            Administrator.Report("password changed for " + Account.Login);
        }

        /// <summary>Packs the logs of this machine into a zip in the service's folder.</summary>
        public string PrepareLogsPack()
        {
            LogCollection logs = Administrator.CollectLogs(Account.Login);
            string pack = Path.Combine(Administrator.SharedDataDirectory, "iBard24-logs-" + MathUtils.GetStringedTimestamp() + ".zip");
            FileUtils.CompressMultiZip(FileUtils.ZipEngine.Sharp, pack, logs.PathsLogFile.ToArray(), logs.Names.ToArray());
            Administrator.Report("logs packed: " + pack);
            return pack;
        }

        public void SendLogsReport(string message)
        {
            Administrator.SendReport(message, Administrator.CollectLogs(Account.Login));
        }
    }

    public partial class ServiceAdministrator
    {
        /// <summary>There is no server to pass a problem report to: the service says that it received it.</summary>
        public void SendReport(string message, LogCollection logs)
        {
            Report(string.Format("problem report received: {0} ({1} log files)", message, logs.Names.Count));
        }

        /// <summary>The log files of this machine: the service's (and the user's) in the service's folder, and the programs' in the log folder.</summary>
        public LogCollection CollectLogs(string login)
        {
            var logs = new LogCollection();
            string userFolder = Path.Combine(SharedDataDirectory, login);
            string programs = Path.GetDirectoryName(Logger.LogFile);
            foreach (string folder in new[] { SharedDataDirectory, userFolder, programs }.Where(Directory.Exists))
            {
                string prefix = folder == SharedDataDirectory ? "service/" : folder == userFolder ? "user/" : "programs/";
                foreach (string file in Directory.GetFiles(folder, "*.log"))
                {
                    logs.Add(file, prefix + Path.GetFileName(file));
                }
            }
            return logs;
        }
    }
}
