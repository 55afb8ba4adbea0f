// Stand-in for the maker's SQL Server backup feature (IBardCoreStructure.FunctionalSubsystems.DatabaseBackup).
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using ServiceClientCommon;

namespace IBardCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>A database of a server, and whether a backup of it can be added.</summary>
    [Serializable]
    public class DatabaseEntry
    {
        public DatabaseEntry(string databaseName)
        {
            DatabaseName = databaseName;
            IsBackupAvailable = true;
        }

        public string DatabaseName { get; private set; }
        public bool IsBackupAvailable { get; set; }

        /// <summary>Why the backup is not available.</summary>
        public string Message { get; set; }
    }

    /// <summary>The backup of one database.</summary>
    public interface IDatabaseBackupTask : IBackupTask
    {
        string Server { get; }
        string DatabaseName { get; }
        IBardVisualRemotePath TargetRemotePath { get; }
        bool Compression { get; set; }

        /// <summary>1 when encrypted, 0 when not.</summary>
        int Encrypted { get; }

        long ScheduleId { get; set; }
        uint MaxIncrementalBackupsAmount { get; set; }

        /// <summary>The id of the backup's record on the server, once it has one.</summary>
        long? BackupInfoIdOnServer { get; }
    }

    /// <summary>The settings of one SQL Server whose databases are backed up.</summary>
    public interface IDatabaseServerTask : IBackupTask
    {
        string Server { get; }
        AuthenticationType AuthenticationType { get; set; }
        string Login { get; set; }
        string Password { get; set; }
        int? CredentialsId { get; set; }
        IBardVisualRemotePath TargetRemotePath { get; set; }
        long ScheduleId { get; set; }
        long UpdateScheduleId { get; set; }
        long UpdateFilterId { get; set; }
        bool AutoAddDBs { get; set; }
        bool Compression { get; set; }

        /// <summary>1 when encrypted, 0 when not.</summary>
        int Encrypted { get; set; }

        uint MaxBackupsOnServer { get; set; }
        uint MaxIncrementalBackupsAmount { get; set; }
    }

    /// <summary>The options of new database backup tasks.</summary>
    [Serializable]
    public class NewDBBackupParams
    {
        public NewDBBackupParams(string server, uint maxBackups, AuthenticationType authenticationType, string login, string password,
            IBardVisualRemotePath targetRemotePath, long scheduleId, uint maxIncrementalBackups, bool compression, bool encryption)
        {
            Server = server;
            MaxBackups = maxBackups;
            AuthenticationType = authenticationType;
            Login = login;
            Password = password;
            TargetRemotePath = targetRemotePath;
            ScheduleId = scheduleId;
            MaxIncrementalBackups = maxIncrementalBackups;
            Compression = compression;
            Encryption = encryption;
        }

        public string Server { get; private set; }
        public uint MaxBackups { get; private set; }
        public AuthenticationType AuthenticationType { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public IBardVisualRemotePath TargetRemotePath { get; private set; }
        public long ScheduleId { get; private set; }
        public uint MaxIncrementalBackups { get; private set; }
        public bool Compression { get; private set; }
        public bool Encryption { get; private set; }
    }

    /// <summary>The stored database backup tasks and server settings.</summary>
    public interface ISQLBackupConfiguration
    {
        ICollection<IDatabaseBackupTask> GetAllTasks();
        ICollection<IDatabaseBackupTask> GetAllTasksFromServer(string server);
        ICollection<IDatabaseServerTask> GetAllServerTasks();

        /// <summary>The settings of the server, or null.</summary>
        IDatabaseServerTask GetServerTask(string server);

        void AddServerBackup(IDatabaseServerTask serverTask);
        void UpdateServerBackupTask(IDatabaseServerTask serverTask);
        void UpdateTaskData(IDatabaseBackupTask task);
        void SetCompression(IDatabaseBackupTask task, bool compression);
    }

    /// <summary>The SQL Servers and databases that this machine can reach.</summary>
    public interface ISQLServerInfo
    {
        /// <summary>True when the SQL Server management libraries can be loaded.</summary>
        bool LoadSMO();

        IEnumerable<string> GetServers();
        /// <summary>The databases of the server; logs on with login and password when given, else with Windows logon.</summary>
        ICollection<DatabaseEntry> GetDatabases(string server, string login = null, string password = null);
    }

    public interface ISQLServerBackupFeature
    {
        bool Enabled { get; }
        ISQLBackupConfiguration BackupConfiguration { get; }
        ISQLServerInfo SQLServerInfo { get; }
        IProfileConfiguration ProfileConfiguration { get; }

        /// <summary>Backs the database up now (into localBackupFolder when given).</summary>
        void SynchronizeNow(string server, string databaseName, string localBackupFolder, GuiProviderContext context);

        void UpdateDatabaseBackupTask(IDatabaseBackupTask task, uint maxBackups);
        void RemoveDatabaseBackupTask(IDatabaseBackupTask task);
    }
}
