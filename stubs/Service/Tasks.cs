// Stand-in for the background service: backup tasks (files, network locations, two-way synchronizations, SQL Server databases), their filters, credentials, notifications and logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCommon.RemoteActions;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using ServiceClientCommon;
using ScheduleType = iBardWpfClient.Services.ScheduleType;

namespace StandInService
{
    public partial class Account
    {
        private readonly Dictionary<int, OrdinaryCredentials> _credentials = new Dictionary<int, OrdinaryCredentials>();
        private readonly Dictionary<long, List<IBackupNotificationsSetting>> _notifications = new Dictionary<long, List<IBackupNotificationsSetting>>();
        private readonly Dictionary<string, List<string>> _sqlServers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The schedule that the database wizard offers first.</summary>
        public long DatabaseScheduleId { get; set; }

        /// <summary>The SQL Servers that this machine reaches, with their databases.</summary>
        public Dictionary<string, List<string>> SqlServers
        {
            get { return _sqlServers; }
        }

        public Dictionary<int, OrdinaryCredentials> Credentials
        {
            get { return _credentials; }
        }

        /// <summary>Notification settings by task id (the task's id on the server).</summary>
        public Dictionary<long, List<IBackupNotificationsSetting>> Notifications
        {
            get { return _notifications; }
        }

        public IScheduleDescriptor Describe(Schedule schedule)
        {
            return new ScheduleDescriptor(schedule.Id, schedule.Id == DatabaseScheduleId ? ScheduleType.DatabaseBackup : ScheduleType.Files,
                schedule.Name, schedule.IsDefault);
        }

        public SyncRoot FindRoot(ISynchronizationRoot root)
        {
            lock (Roots)
            {
                return Roots.FirstOrDefault(r => r == root || string.Equals(r.LocalPath.FullPath, root.LocalPath.FullPath, StringComparison.OrdinalIgnoreCase));
            }
        }

        public SyncRoot FindRoot(IBardLocalPath localPath)
        {
            lock (Roots)
            {
                return Roots.FirstOrDefault(r => string.Equals(r.LocalPath.FullPath, localPath.FullPath, StringComparison.OrdinalIgnoreCase));
            }
        }

        public DatabaseTask FindDatabaseTask(IDatabaseBackupTask task)
        {
            lock (DatabaseTasks)
            {
                return DatabaseTasks.FirstOrDefault(t => t == task || (t.Server == task.Server && t.DatabaseName == task.DatabaseName));
            }
        }

        public DatabaseServerTask FindServerTask(string server)
        {
            lock (ServerTasks)
            {
                return ServerTasks.FirstOrDefault(t => string.Equals(t.Server, server, StringComparison.OrdinalIgnoreCase));
            }
        }

        public int SaveCredentials(OrdinaryCredentials credentials, int? id)
        {
            lock (_credentials)
            {
                int key = id ?? (_credentials.Count == 0 ? 1 : _credentials.Keys.Max() + 1);
                _credentials[key] = new OrdinaryCredentials(credentials.User, credentials.Password);
                return key;
            }
        }

        /// <summary>
        /// Two-way synchronization of the root's local folder with its remote folder: local files
        /// are stored as new versions, remote files missing here are written to the local folder.
        /// </summary>
        public void Synchronize(SyncRoot root)
        {
            RemoteFolder remote = Folder(root.TargetRemotePath.FullPath);
            string local = ServiceData.OnThisMachine(root.LocalPath);
            if (Directory.Exists(local))
            {
                Synchronize(remote, local);
            }
            AddLog(root.Id);
        }

        private static void Synchronize(RemoteFolder remote, string local)
        {
            foreach (string file in Directory.GetFiles(local))
            {
                var stored = remote.Child(Path.GetFileName(file)) as RemoteFile;
                if (stored == null || stored.Current.Modified != File.GetLastWriteTime(file))
                {
                    remote.StoreFile(Path.GetFileName(file), File.ReadAllBytes(file), File.GetLastWriteTime(file));
                }
            }
            foreach (string directory in Directory.GetDirectories(local))
            {
                Synchronize(remote.GetOrCreateFolder(Path.GetFileName(directory)), directory);
            }
            List<RemoteElement> children;
            lock (remote.Children) children = remote.Children.ToList();
            foreach (RemoteElement child in children)
            {
                string path = Path.Combine(local, child.Name);
                var file = child as RemoteFile;
                if (file != null && !File.Exists(path) && file.Current != null)
                {
                    File.WriteAllBytes(path, file.Current.Content);
                    File.SetLastWriteTime(path, file.Current.Modified);
                }
                else if (child is RemoteFolder && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    Synchronize((RemoteFolder)child, path);
                }
            }
        }
    }

    public partial class DatabaseTask
    {
        /// <summary>How many full backups the server keeps.</summary>
        public uint MaxBackups { get; set; }

        /// <summary>
        /// The task as the client receives it: the maker's stored task, a copy; the client hands
        /// its changes back through the backup configuration.
        /// </summary>
        public IDatabaseBackupTask ToStoredTask()
        {
            return new IBard.SQLServerDatabaseBackup.BackupConfiguration.DatabaseBackupTask(Server, DatabaseName, TargetRemotePath)
            {
                Compression = Compression,
                Encrypted = Encrypted,
                ScheduleId = ScheduleId,
                MaxIncrementalBackupsAmount = MaxIncrementalBackupsAmount,
                BackupInfoIdOnServer = BackupInfoIdOnServer
            };
        }
    }

    public partial class DatabaseServerTask
    {
        /// <summary>
        /// The server's settings as the client receives them: the maker's stored task, a copy; the
        /// client hands its changes back through the backup configuration.
        /// </summary>
        public IDatabaseServerTask ToStoredTask()
        {
            var copy = IBard.SQLServerDatabaseBackup.BackupConfiguration.ServerBackupTask.CreateNewBackupTask(Server, AuthenticationType, Login, Password,
                TargetRemotePath, ScheduleId, AutoAddDBs, Compression, Encrypted != 0, MaxBackupsOnServer, CredentialsId, UpdateFilterId);
            copy.UpdateScheduleId = UpdateScheduleId;
            copy.MaxIncrementalBackupsAmount = MaxIncrementalBackupsAmount;
            return copy;
        }
    }

    public partial class ServiceData
    {
        /// <summary>
        /// The tasks' part of an account's seed data: the default and database schedules, SQL
        /// Servers with their databases, network location tasks with their credentials; every task
        /// is known to the server under its own id. A network task's folder is made where it is missing.
        /// </summary>
        private static void LoadTasks(Account account, XElement element)
        {
            foreach (XElement schedule in element.Elements("schedule"))
            {
                Schedule loaded = account.Schedules.First(s => s.Id == (long)schedule.Attribute("id"));
                loaded.IsDefault = (bool?)schedule.Attribute("default") ?? false;
                if ((string)schedule.Attribute("type") == ScheduleType.DatabaseBackup.ToString())
                {
                    account.DatabaseScheduleId = loaded.Id;
                }
            }
            foreach (XElement server in element.Elements("sqlServer"))
            {
                account.SqlServers[(string)server.Attribute("name")] = server.Elements("database").Select(db => (string)db.Attribute("name")).ToList();
            }
            foreach (XElement task in element.Elements("networkTask"))
            {
                long id = (long)task.Attribute("id");
                Account.UseId(id);
                IBardLocalPath source = IBardLocalPath.Wrap((string)task.Attribute("source"));
                Directory.CreateDirectory(ServiceData.OnThisMachine(source));
                account.Roots.Add(new SyncRoot
                {
                    Id = id,
                    LocalPath = source,
                    TargetRemotePath = IBardVisualRemotePath.Wrap((string)task.Attribute("remote")),
                    ScheduleID = (long?)task.Attribute("schedule"),
                    FilterID = (long?)task.Attribute("filter") ?? 0,
                    CredentialsId = task.Attribute("user") == null ? (int?)null
                        : account.SaveCredentials(new OrdinaryCredentials((string)task.Attribute("user"), (string)task.Attribute("password")), null)
                });
            }
            long defaultFilter = account.Filters.Where(f => f.IsDefaultProfile).Select(f => f.ProfileId).FirstOrDefault();
            foreach (SyncRoot root in account.Roots)
            {
                root.DatabaseID = root.Id;
            }
            foreach (DatabaseTask task in account.DatabaseTasks)
            {
                task.BackupInfoIdOnServer = task.Id;
                task.MaxBackups = 1;
            }
            foreach (DatabaseServerTask server in account.ServerTasks)
            {
                server.UpdateFilterId = defaultFilter;
                server.MaxBackupsOnServer = 1;
            }
        }
    }

    public partial class UserActionsFacade
    {
        /// <summary>Synchronizes (a two-way root) or backs up (any other root) the task of the local path now.</summary>
        public void SynchronizeNow(IBardLocalPath localPath, GuiProviderContext context)
        {
            SyncRoot root = Account.FindRoot(localPath);
            if (root == null)
            {
                throw new ArgumentException("No task backs up " + localPath.FullPath);
            }
            Account.RunBackup(root);
            Owner.Administrator.Report(string.Format("task {0} synchronized: {1}", root.Id, root.LocalPath.FullPath));
        }

        public IEnumerable<IBackupNotificationsSetting> GetFileBackupNotifications(long taskId)
        {
            return GetNotifications(taskId);
        }

        public bool UpdateFileBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings)
        {
            return UpdateNotifications(taskId, settings);
        }

        public IEnumerable<IBackupNotificationsSetting> GetDatabaseBackupNotifications(long taskId)
        {
            return GetNotifications(taskId);
        }

        public bool UpdateDatabaseBackupNotifications(long taskId, List<IBackupNotificationsSetting> settings)
        {
            return UpdateNotifications(taskId, settings);
        }

        public IList<IBackupLog> GetFileBackupsLogs(long taskId)
        {
            return GetLogs(taskId);
        }

        public IList<IBackupLog> GetDatabaseBackupLogs(long taskId)
        {
            return GetLogs(taskId);
        }

        private IList<IBackupLog> GetLogs(long taskId)
        {
            lock (Account.Logs)
            {
                List<BackupLog> logs;
                return Account.Logs.TryGetValue(taskId, out logs) ? logs.Cast<IBackupLog>().ToList() : new List<IBackupLog>();
            }
        }

        private List<IBackupNotificationsSetting> GetNotifications(long taskId)
        {
            lock (Account.Notifications)
            {
                List<IBackupNotificationsSetting> settings;
                return Account.Notifications.TryGetValue(taskId, out settings) ? settings.ToList() : new List<IBackupNotificationsSetting>();
            }
        }

        private bool UpdateNotifications(long taskId, List<IBackupNotificationsSetting> settings)
        {
            lock (Account.Notifications)
            {
                Account.Notifications[taskId] = settings.Select(s => (IBackupNotificationsSetting)new BackupNotificationsSetting
                {
                    TaskId = taskId,
                    DbId = s.DbId,
                    TaskType = s.TaskType,
                    TaskTime = s.TaskTime,
                    IsEmailNotification = s.IsEmailNotification,
                    IsSmsNotification = s.IsSmsNotification
                }).ToList();
            }
            Owner.Administrator.Report(string.Format("notifications of task {0} saved", taskId));
            return true;
        }
    }

    public partial class UserQueriesFacade
    {
        /// <summary>Network locations are reached through this machine's file system (UNC paths); the credentials are the system's concern.</summary>
        public ISourceConnection CreateConnection(IBardLocalPath path, Credentials credentials)
        {
            return new SourceConnection();
        }

        /// <summary>The versions of the database's backup file in its remote folder, and how many the server keeps.</summary>
        public IRemoteDatabaseBackupDetails GetDatabaseBackupDetails(long backupInfoId)
        {
            DatabaseTask task;
            lock (Account.DatabaseTasks)
            {
                task = Account.DatabaseTasks.FirstOrDefault(t => t.BackupInfoIdOnServer == backupInfoId);
            }
            if (task == null)
            {
                throw new ArgumentException("No database backup has the id " + backupInfoId);
            }
            RemoteFolder folder = task.TargetRemotePath == null ? Account.Root : Account.Folder(task.TargetRemotePath.FullPath);
            var file = folder.Child(task.DatabaseName + ".bak") as RemoteFile;
            List<IRemoteDatabaseFileData> files;
            if (file == null)
            {
                files = new List<IRemoteDatabaseFileData>();
            }
            else
            {
                lock (file.Versions) files = file.Versions.Select(v => (IRemoteDatabaseFileData)new DatabaseBackupFile(file.Name, v.Stored)).ToList();
            }
            return new DatabaseBackupDetails((int)task.MaxBackups, files);
        }
    }

    public partial class TaskManagementFacade
    {
        /// <summary>The local folder of the first two-way synchronization, or null.</summary>
        public IBardLocalPath DefaultTwoWayLocalPath
        {
            get
            {
                lock (Account.Roots)
                {
                    return Account.Roots.Where(root => root.TwoWaySync).Select(root => root.LocalPath).FirstOrDefault();
                }
            }
        }

        /// <summary>Raised with 1 when a change of the tasks starts and with 0 when it is done.</summary>
        public event EventHandler<TasksInProgressChangedEventArgs> TasksInProgressChanged;

        /// <summary>A server that is not listed can't be reached, as for the database listing.</summary>
        public void AddDatabasesBackupTasks(List<string> databases, NewDBBackupParams parameters, GuiProviderContext context)
        {
            if (!Account.SqlServers.ContainsKey(parameters.Server))
            {
                throw new IBard.SQLServerDatabaseBackup.Exceptions.ServerConectionFailedException("The SQL Server " + parameters.Server + " can't be reached.");
            }
            ChangeTasks(() =>
            {
                DatabaseServerTask server = Account.FindServerTask(parameters.Server);
                if (server == null)
                {
                    server = new DatabaseServerTask
                    {
                        Server = parameters.Server,
                        AuthenticationType = parameters.AuthenticationType,
                        Login = parameters.Login,
                        Password = parameters.Password,
                        TargetRemotePath = parameters.TargetRemotePath,
                        ScheduleId = parameters.ScheduleId,
                        UpdateFilterId = Owner.SynchronizationDatabase.GetDefaultFilter().ProfileId,
                        Compression = parameters.Compression,
                        Encrypted = parameters.Encryption ? 1 : 0,
                        MaxBackupsOnServer = parameters.MaxBackups,
                        MaxIncrementalBackupsAmount = parameters.MaxIncrementalBackups
                    };
                    if (parameters.AuthenticationType == AuthenticationType.SqlServer)
                    {
                        server.CredentialsId = Account.SaveCredentials(new OrdinaryCredentials(parameters.Login, parameters.Password), null);
                    }
                    lock (Account.ServerTasks) Account.ServerTasks.Add(server);
                }
                foreach (string database in databases)
                {
                    var task = new DatabaseTask
                    {
                        Id = Account.NextId(),
                        Server = parameters.Server,
                        DatabaseName = database,
                        TargetRemotePath = parameters.TargetRemotePath,
                        Compression = parameters.Compression,
                        Encrypted = parameters.Encryption ? 1 : 0,
                        ScheduleId = parameters.ScheduleId,
                        MaxIncrementalBackupsAmount = parameters.MaxIncrementalBackups,
                        MaxBackups = parameters.MaxBackups
                    };
                    task.BackupInfoIdOnServer = task.Id;
                    if (Account.FindDatabaseTask(task) != null)
                    {
                        continue;
                    }
                    lock (Account.DatabaseTasks) Account.DatabaseTasks.Add(task);
                    Owner.Administrator.Report(string.Format("database task {0} added: {1}/{2}", task.Id, task.Server, task.DatabaseName));
                }
            });
        }

        public void AddFilesBackupTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, params IBardLocalPath[] localRoots)
        {
            IBardVisualRemotePath target = remoteFolder.GetRemotePath();
            ChangeTasks(() =>
            {
                foreach (IBardLocalPath local in localRoots)
                {
                    AddRoot(local, target, parameters, false, null);
                }
            });
        }

        /// <summary>
        /// With synchronizeContent the remote folder itself is kept in step with each local
        /// folder; otherwise a folder of the local folder's name inside it.
        /// </summary>
        public void AddFilesTwoWaySynchronizationTasks(IFileSystemHandle remoteFolder, NewFilesBackupParams parameters, GuiProviderContext context, bool synchronizeContent, params IBardLocalPath[] localRoots)
        {
            IBardVisualRemotePath target = remoteFolder.GetRemotePath();
            ChangeTasks(() =>
            {
                foreach (IBardLocalPath local in localRoots)
                {
                    AddRoot(local, synchronizeContent ? target : target.Combine(local.GetFileName()), parameters, true, null);
                }
            });
        }

        public void AddNetworkLocationBackupTask(IFileSystemHandle remoteFolder, IBardLocalPath sourceLocation, NewNetworkLocationBackupParams parameters, GuiProviderContext context)
        {
            IBardVisualRemotePath target = remoteFolder.GetRemotePath();
            ChangeTasks(() =>
            {
                int? credentials = parameters.UseCredentials
                    ? Account.SaveCredentials(new OrdinaryCredentials(parameters.UserName, parameters.Password), null)
                    : (int?)null;
                AddRoot(sourceLocation, target, parameters, false, credentials);
            });
        }

        public void RemoveBackupTasks(List<IBackupTask> tasks, GuiProviderContext context)
        {
            ChangeTasks(() =>
            {
                foreach (IBackupTask task in tasks)
                {
                    var root = task as ISynchronizationRoot;
                    var database = task as IDatabaseBackupTask;
                    var server = task as IDatabaseServerTask;
                    if (root != null)
                    {
                        SyncRoot stored = Account.FindRoot(root);
                        lock (Account.Roots) Account.Roots.Remove(stored);
                        Owner.Administrator.Report("task removed: " + root.LocalPath.FullPath);
                    }
                    else if (database != null)
                    {
                        DatabaseTask stored = Account.FindDatabaseTask(database);
                        lock (Account.DatabaseTasks) Account.DatabaseTasks.Remove(stored);
                        Owner.Administrator.Report(string.Format("database task removed: {0}/{1}", database.Server, database.DatabaseName));
                    }
                    else if (server != null)
                    {
                        lock (Account.DatabaseTasks) Account.DatabaseTasks.RemoveAll(t => t.Server == server.Server);
                        lock (Account.ServerTasks) Account.ServerTasks.Remove(Account.FindServerTask(server.Server));
                        Owner.Administrator.Report("database server task removed: " + server.Server);
                    }
                }
            });
        }

        /// <summary>Null credentials drop the stored ones.</summary>
        public void UpdateTaskCredentials(ISynchronizationRoot task, OrdinaryCredentials credentials)
        {
            SyncRoot root = Account.FindRoot(task);
            if (credentials == null)
            {
                if (root.CredentialsId != null)
                {
                    lock (Account.Credentials) Account.Credentials.Remove(root.CredentialsId.Value);
                }
                root.CredentialsId = null;
            }
            else
            {
                root.CredentialsId = Account.SaveCredentials(credentials, root.CredentialsId);
            }
            Owner.Administrator.Report("credentials of the task updated: " + root.LocalPath.FullPath);
        }

        private void AddRoot(IBardLocalPath local, IBardVisualRemotePath target, NewFilesBackupParams parameters, bool twoWay, int? credentials)
        {
            if (Account.FindRoot(local) != null)
            {
                throw new InvalidOperationException(local.FullPath + " is backed up already.");
            }
            var root = new SyncRoot
            {
                Id = Account.NextId(),
                LocalPath = local,
                TargetRemotePath = target,
                TwoWaySync = twoWay,
                Compression = parameters.Compress,
                Encrypted = parameters.Encryption,
                FilterID = parameters.FilterId,
                ScheduleID = parameters.ScheduleId,
                ForceVSS = parameters.ForceVSS,
                CredentialsId = credentials
            };
            root.DatabaseID = root.Id;
            lock (Account.Roots) Account.Roots.Add(root);
            Owner.Administrator.Report(string.Format("task {0} added: {1} -> {2}", root.Id, local.FullPath, target.FullPath));
            if (parameters.SynchronizeAfterAdding && !twoWay)
            {
                Account.RunBackup(root);
            }
        }

        private void ChangeTasks(Action change)
        {
            OnTasksInProgressChanged(1);
            try
            {
                change();
            }
            finally
            {
                OnTasksInProgressChanged(0);
            }
        }

        /// <summary>A GUI that is gone does not stop the others from hearing of the change.</summary>
        private void OnTasksInProgressChanged(int count)
        {
            EventHandler<TasksInProgressChangedEventArgs> handlers = TasksInProgressChanged;
            if (handlers == null)
            {
                return;
            }
            foreach (EventHandler<TasksInProgressChangedEventArgs> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, new TasksInProgressChangedEventArgs(count));
                }
                catch (Exception e)
                {
                    Owner.Administrator.Report("a GUI did not take the change of tasks: " + e.Message);
                }
            }
        }
    }

    public partial class SynchronizationDatabase
    {
        public ICollection<ISynchronizationRoot> GetRootElements()
        {
            lock (Account.Roots) return Account.Roots.Cast<ISynchronizationRoot>().ToList();
        }

        public ISynchronizationRoot GetRootNode(IBardLocalPath localPath)
        {
            return Account.FindRoot(localPath);
        }

        public FilterData GetDefaultFilter()
        {
            lock (Account.Filters) return (FilterData)Account.Filters.First(filter => filter.IsDefaultProfile).Clone();
        }

        public IList<IScheduleDescriptor> GetSchedulesDescriptors()
        {
            return Owner.ScheduleFacade.GetSchedulesDescriptors();
        }

        public string GetScheduleName(long scheduleId)
        {
            Schedule schedule = Owner.ScheduleFacade.GetSchedule(scheduleId);
            return schedule == null ? null : schedule.Name;
        }

        public void SetFilter(ISynchronizationRoot root, long filterId)
        {
            Account.FindRoot(root).FilterID = filterId;
        }

        public void UpdateCompression(ISynchronizationRoot root, bool compression)
        {
            Account.FindRoot(root).Compression = compression;
        }

        public void UpdateForceVSS(ISynchronizationRoot root, bool forceVss)
        {
            Account.FindRoot(root).ForceVSS = forceVss;
        }

        public void UpdateTaskDatabaseID(ISynchronizationRoot root, long? databaseId)
        {
            Account.FindRoot(root).DatabaseID = databaseId;
        }

        /// <summary>Copies: a filter changes in the service only when it is saved.</summary>
        public ProfiledItemsCollection<FilterData> GetAllFilters()
        {
            var filters = new ProfiledItemsCollection<FilterData>();
            lock (Account.Filters) filters.AddRange(Account.Filters.Select(filter => (FilterData)filter.Clone()));
            return filters;
        }

        public FilterData CreateNewFilter(string name)
        {
            var filter = new FilterData(Account.NextId(), false) { Name = name, IsNamedProfile = true };
            lock (Account.Filters) Account.Filters.Add(filter);
            Owner.Administrator.Report(string.Format("filter {0} added: {1}", filter.ProfileId, name));
            return (FilterData)filter.Clone();
        }

        public void UpdateFilter(FilterData filter)
        {
            lock (Account.Filters)
            {
                int index = Account.Filters.FindIndex(stored => stored.ProfileId == filter.ProfileId);
                if (index < 0)
                {
                    throw new ArgumentException("No filter has the id " + filter.ProfileId);
                }
                Account.Filters[index] = (FilterData)filter.Clone();
            }
            Owner.Administrator.Report(string.Format("filter {0} saved: {1}", filter.ProfileId, filter.Name));
        }

        public void DeleteFilter(FilterData filter)
        {
            lock (Account.Filters) Account.Filters.RemoveAll(stored => stored.ProfileId == filter.ProfileId);
            Owner.Administrator.Report(string.Format("filter {0} removed", filter.ProfileId));
        }
    }

    public partial class CredentialsStore
    {
        public Credentials TryFindCredentials(int id)
        {
            lock (Account.Credentials)
            {
                OrdinaryCredentials credentials;
                return Account.Credentials.TryGetValue(id, out credentials) ? new OrdinaryCredentials(credentials.User, credentials.Password) : null;
            }
        }

        public int SaveCredential(OrdinaryCredentials credentials, int? id)
        {
            return Account.SaveCredentials(credentials, id);
        }

        public void DeleteCredentials(int id)
        {
            lock (Account.Credentials) Account.Credentials.Remove(id);
        }
    }

    public partial class SQLServerBackupFeature
    {
        private SqlBackupConfiguration _configuration;
        private SqlServerInfo _serverInfo;

        public bool Enabled
        {
            get { return true; }
        }

        public ISQLBackupConfiguration BackupConfiguration
        {
            get { return _configuration ?? (_configuration = new SqlBackupConfiguration(Owner)); }
        }

        public ISQLServerInfo SQLServerInfo
        {
            get { return _serverInfo ?? (_serverInfo = new SqlServerInfo(Owner)); }
        }

        public IProfileConfiguration ProfileConfiguration
        {
            get { return Owner.ProfileConfiguration; }
        }

        public void UpdateDatabaseBackupTask(IDatabaseBackupTask task, uint maxBackups)
        {
            DatabaseTask stored = Account.FindDatabaseTask(task);
            stored.ScheduleId = task.ScheduleId;
            stored.Compression = task.Compression;
            stored.MaxIncrementalBackupsAmount = task.MaxIncrementalBackupsAmount;
            stored.MaxBackups = maxBackups;
            Owner.Administrator.Report(string.Format("database task {0} keeps {1} backups", stored.Id, maxBackups));
        }

        public void RemoveDatabaseBackupTask(IDatabaseBackupTask task)
        {
            lock (Account.DatabaseTasks) Account.DatabaseTasks.Remove(Account.FindDatabaseTask(task));
            Owner.Administrator.Report(string.Format("database task removed: {0}/{1}", task.Server, task.DatabaseName));
        }
    }

    /// <summary>The account's database backup tasks and the settings of their servers.</summary>
    public class SqlBackupConfiguration : UserFacadePart, ISQLBackupConfiguration
    {
        public SqlBackupConfiguration(ServiceFacade owner) : base(owner) { }

        public ICollection<IDatabaseBackupTask> GetAllTasks()
        {
            lock (Account.DatabaseTasks) return Account.DatabaseTasks.Select(task => task.ToStoredTask()).ToList();
        }

        public ICollection<IDatabaseBackupTask> GetAllTasksFromServer(string server)
        {
            lock (Account.DatabaseTasks) return Account.DatabaseTasks.Where(task => string.Equals(task.Server, server, StringComparison.OrdinalIgnoreCase)).Select(task => task.ToStoredTask()).ToList();
        }

        public ICollection<IDatabaseServerTask> GetAllServerTasks()
        {
            lock (Account.ServerTasks) return Account.ServerTasks.Select(task => task.ToStoredTask()).ToList();
        }

        public IDatabaseServerTask GetServerTask(string server)
        {
            DatabaseServerTask task = Account.FindServerTask(server);
            return task == null ? null : task.ToStoredTask();
        }

        public void AddServerBackup(IDatabaseServerTask serverTask)
        {
            if (Account.FindServerTask(serverTask.Server) != null)
            {
                throw new InvalidOperationException("The server " + serverTask.Server + " has its settings already.");
            }
            var stored = new DatabaseServerTask { Server = serverTask.Server };
            Copy(serverTask, stored);
            lock (Account.ServerTasks) Account.ServerTasks.Add(stored);
        }

        public void UpdateServerBackupTask(IDatabaseServerTask serverTask)
        {
            Copy(serverTask, Account.FindServerTask(serverTask.Server));
            Owner.Administrator.Report("database server task saved: " + serverTask.Server);
        }

        public void UpdateTaskData(IDatabaseBackupTask task)
        {
            DatabaseTask stored = Account.FindDatabaseTask(task);
            stored.ScheduleId = task.ScheduleId;
            stored.MaxIncrementalBackupsAmount = task.MaxIncrementalBackupsAmount;
        }

        public void SetCompression(IDatabaseBackupTask task, bool compression)
        {
            Account.FindDatabaseTask(task).Compression = compression;
        }

        private static void Copy(IDatabaseServerTask from, DatabaseServerTask to)
        {
            to.AuthenticationType = from.AuthenticationType;
            to.Login = from.Login;
            to.Password = from.Password;
            to.CredentialsId = from.CredentialsId;
            to.TargetRemotePath = from.TargetRemotePath;
            to.ScheduleId = from.ScheduleId;
            to.UpdateScheduleId = from.UpdateScheduleId;
            to.UpdateFilterId = from.UpdateFilterId;
            to.AutoAddDBs = from.AutoAddDBs;
            to.Compression = from.Compression;
            to.Encrypted = from.Encrypted;
            to.MaxBackupsOnServer = from.MaxBackupsOnServer;
            to.MaxIncrementalBackupsAmount = from.MaxIncrementalBackupsAmount;
        }
    }

    /// <summary>SQL Server can't be had here: the servers and databases are those of the seed data.</summary>
    public class SqlServerInfo : UserFacadePart, ISQLServerInfo
    {
        public SqlServerInfo(ServiceFacade owner) : base(owner) { }

        public bool LoadSMO()
        {
            return true;
        }

        public IEnumerable<string> GetServers()
        {
            return Account.SqlServers.Keys.ToList();
        }

        /// <summary>A server that is not listed can't be reached.</summary>
        public ICollection<DatabaseEntry> GetDatabases(string server, string login, string password)
        {
            List<string> databases;
            if (server == null || !Account.SqlServers.TryGetValue(server, out databases))
            {
                throw new IBard.SQLServerDatabaseBackup.Exceptions.ServerConectionFailedException("The SQL Server " + server + " can't be reached.");
            }
            return databases.Select(database => new DatabaseEntry(database)).ToList();
        }
    }

    /// <summary>A connection to a local or network (UNC) location through this machine's file system (ServiceData.OnThisMachine).</summary>
    public class SourceConnection : ServiceObject, ISourceConnection
    {
        private readonly MountedDriveConnection _connection = new MountedDriveConnection();

        private static IBardLocalPath OnThisMachine(IBardLocalPath path)
        {
            return IBardLocalPath.Wrap(ServiceData.OnThisMachine(path));
        }

        public LocalElementStatus GetStatus(IBardLocalPath path)
        {
            return _connection.GetStatus(OnThisMachine(path));
        }

        public IFSInfo GetInfo(IBardLocalPath path)
        {
            return _connection.GetInfo(OnThisMachine(path));
        }

        /// <summary>The files under the path that was asked for (a network folder's files keep their network paths).</summary>
        public IList<IBardLocalPath> GetFiles(IBardLocalPath folder)
        {
            IList<IBardLocalPath> files = _connection.GetFiles(OnThisMachine(folder));
            return folder is SmbLocalPath ? files.Select(file => IBardLocalPath.Wrap(folder.FullPath + @"\" + file.GetFileName())).ToList() : files;
        }

        public DateTime GetLastWriteTime(IBardLocalPath path)
        {
            return _connection.GetLastWriteTime(OnThisMachine(path));
        }

        public void Dispose()
        {
        }
    }

    public class DatabaseBackupFile : ServiceObject, IRemoteDatabaseFileData
    {
        public DatabaseBackupFile(string name, DateTime created)
        {
            Name = name;
            Created = created;
        }

        public string Name { get; private set; }
        public DateTime Created { get; private set; }
    }

    public class DatabaseBackupDetails : ServiceObject, IRemoteDatabaseBackupDetails
    {
        public DatabaseBackupDetails(int maxBackupsNumber, ICollection<IRemoteDatabaseFileData> files)
        {
            MaxBackupsNumber = maxBackupsNumber;
            DatabaseBackupFiles = files;
        }

        public int MaxBackupsNumber { get; private set; }
        public ICollection<IRemoteDatabaseFileData> DatabaseBackupFiles { get; private set; }
    }
}
