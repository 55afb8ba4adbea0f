// Stand-in for the maker's stored database backup tasks (IBard.SQLServerDatabaseBackup.BackupConfiguration).
using System;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;

namespace IBard.SQLServerDatabaseBackup.BackupConfiguration
{
    public static class DBBackupScheduleData
    {
        /// <summary>The schedule of database backups that have none of their own.</summary>
        public const long DefaultId = 0;
    }

    /// <summary>The backup of one database of a server.</summary>
    [Serializable]
    public class DatabaseBackupTask : IDatabaseBackupTask
    {
        public DatabaseBackupTask(string server, string databaseName, IBardVisualRemotePath targetRemotePath)
        {
            Server = server;
            DatabaseName = databaseName;
            TargetRemotePath = targetRemotePath;
        }

        public string Server { get; private set; }
        public string DatabaseName { get; private set; }
        public IBardVisualRemotePath TargetRemotePath { get; private set; }
        public bool Compression { get; set; }
        public int Encrypted { get; set; }
        public long ScheduleId { get; set; }
        public uint MaxIncrementalBackupsAmount { get; set; }
        public long? BackupInfoIdOnServer { get; set; }

        public bool Accept(BackupTaskVisitor visitor)
        {
            return visitor.VisitTask(this);
        }
    }

    /// <summary>The backup settings of one SQL Server.</summary>
    [Serializable]
    public class ServerBackupTask : IDatabaseServerTask
    {
        private ServerBackupTask(string server)
        {
            Server = server;
        }

        public string Server { get; private set; }
        public AuthenticationType AuthenticationType { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int? CredentialsId { get; set; }
        public IBardVisualRemotePath TargetRemotePath { get; set; }
        public long ScheduleId { get; set; }
        public long UpdateScheduleId { get; set; }
        public long UpdateFilterId { get; set; }
        public bool AutoAddDBs { get; set; }
        public bool Compression { get; set; }
        public int Encrypted { get; set; }
        public uint MaxBackupsOnServer { get; set; }
        public uint MaxIncrementalBackupsAmount { get; set; }

        public static ServerBackupTask CreateNewBackupTask(string server, AuthenticationType authenticationType, string login, string password,
            IBardVisualRemotePath targetRemotePath, long scheduleId, bool autoAddDBs, bool compression, bool encrypted,
            uint maxBackupsOnServer, int? credentialsId, long updateFilterId)
        {
            return new ServerBackupTask(server)
            {
                AuthenticationType = authenticationType,
                Login = login,
                Password = password,
                TargetRemotePath = targetRemotePath,
                ScheduleId = scheduleId,
                UpdateScheduleId = scheduleId,
                AutoAddDBs = autoAddDBs,
                Compression = compression,
                Encrypted = encrypted ? 1 : 0,
                MaxBackupsOnServer = maxBackupsOnServer,
                CredentialsId = credentialsId,
                UpdateFilterId = updateFilterId
            };
        }

        public bool Accept(BackupTaskVisitor visitor)
        {
            return visitor.VisitTask(this);
        }
    }
}
