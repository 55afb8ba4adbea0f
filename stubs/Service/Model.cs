// Stand-in for the background service: the state of an account that the service keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;

namespace StandInService
{
    /// <summary>Base of the service's objects that the client holds by reference.</summary>
    public abstract class ServiceObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // Lives as long as the service.
            return null;
        }
    }

    /// <summary>An account of the backup service with all it holds.</summary>
    public partial class Account
    {
        private static long _lastId = 1000;

        /// <summary>The account's remote root is the folder named by its login in the service's tree ("/").</summary>
        public Account(string login, string password, RemoteFolder serviceRoot)
        {
            Login = login;
            Password = password;
            Root = serviceRoot.GetOrCreateFolder(login);
            Root.Owner = this;
            OtherComputers = new Dictionary<string, string>();
            Roots = new List<SyncRoot>();
            ServerTasks = new List<DatabaseServerTask>();
            DatabaseTasks = new List<DatabaseTask>();
            Schedules = new List<Schedule>();
            Filters = new List<FilterData>();
            Logs = new Dictionary<long, List<BackupLog>>();
        }

        public string Login { get; private set; }
        public string Password { get; set; }
        public int SessionLimit { get; set; }

        /// <summary>Computers logged in with this account elsewhere: SID to name.</summary>
        public Dictionary<string, string> OtherComputers { get; private set; }

        public RemoteFolder Root { get; private set; }
        public List<SyncRoot> Roots { get; private set; }
        public List<DatabaseServerTask> ServerTasks { get; private set; }
        public List<DatabaseTask> DatabaseTasks { get; private set; }
        public List<Schedule> Schedules { get; private set; }
        public List<FilterData> Filters { get; private set; }

        /// <summary>Backup runs by task id.</summary>
        public Dictionary<long, List<BackupLog>> Logs { get; private set; }

        /// <summary>The id the profile of this account is known by outside (the command line's -u).</summary>
        public string ProfileHash
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Login.ToLowerInvariant()));
                    return string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
                }
            }
        }

        /// <summary>Ids are unique across the service: elements, tasks, schedules, triggers.</summary>
        public static long NextId()
        {
            return System.Threading.Interlocked.Increment(ref _lastId);
        }

        public static void UseId(long id)
        {
            lock (typeof(Account))
            {
                _lastId = Math.Max(_lastId, id);
            }
        }

        /// <summary>The folder at a full remote path (from "/"), created where missing.</summary>
        public RemoteFolder Folder(string path)
        {
            return Root.Parent.GetOrCreateFolder(path);
        }

        /// <summary>Backs up the root's local file or folder into its remote folder now (synchronizes a two-way root).</summary>
        public void RunBackup(SyncRoot root)
        {
            if (root.TwoWaySync)
            {
                Synchronize(root);
                return;
            }
            RemoteFolder target = Folder(root.TargetRemotePath.FullPath);
            string local = ServiceData.OnThisMachine(root.LocalPath);
            if (File.Exists(local))
            {
                target.StoreFile(Path.GetFileName(local), File.ReadAllBytes(local), File.GetLastWriteTime(local));
            }
            else if (Directory.Exists(local))
            {
                StoreDirectory(target.GetOrCreateFolder(Path.GetFileName(local.TrimEnd(Path.DirectorySeparatorChar))), local);
            }
            AddLog(root.Id);
        }

        /// <summary>SQL Server can't be had here: a database backup stores a small file that says what it backs up.</summary>
        public void RunBackup(DatabaseTask task)
        {
            RemoteFolder target = task.TargetRemotePath == null ? Root : Folder(task.TargetRemotePath.FullPath);
            string content = string.Format("Backup of database {0} on {1}, {2:s}", task.DatabaseName, task.Server, DateTime.Now);
            target.StoreFile(task.DatabaseName + ".bak", System.Text.Encoding.UTF8.GetBytes(content), DateTime.Now);
            AddLog(task.Id);
        }

        private void AddLog(long taskId)
        {
            lock (Logs)
            {
                List<BackupLog> logs;
                if (!Logs.TryGetValue(taskId, out logs))
                {
                    Logs[taskId] = logs = new List<BackupLog>();
                }
                logs.Add(new BackupLog(DateTime.Now));
            }
        }

        private static void StoreDirectory(RemoteFolder target, string local)
        {
            foreach (string file in Directory.GetFiles(local))
            {
                target.StoreFile(Path.GetFileName(file), File.ReadAllBytes(file), File.GetLastWriteTime(file));
            }
            foreach (string directory in Directory.GetDirectories(local))
            {
                StoreDirectory(target.GetOrCreateFolder(Path.GetFileName(directory)), directory);
            }
        }
    }

    public class BackupLog : ServiceObject, IBackupLog
    {
        public BackupLog(DateTime time)
        {
            BackupCreationTime = time;
        }

        public DateTime BackupCreationTime { get; private set; }
    }

    /// <summary>An element of the service's remote file system; its owner is the account whose root holds it.</summary>
    public abstract partial class RemoteElement
    {
        protected RemoteElement(RemoteFolder parent, string name)
        {
            Parent = parent;
            Name = name;
            Id = Account.NextId();
            Added = DateTime.Now;
        }

        /// <summary>Set on an account's root; below it the owner is the root's.</summary>
        public Account Owner
        {
            get { return _owner ?? (Parent == null ? null : Parent.Owner); }
            set { _owner = value; }
        }

        private Account _owner;
        public long Id { get; private set; }
        public string Name { get; set; }
        public RemoteFolder Parent { get; set; }
        public DateTime Added { get; private set; }

        public string FullPath
        {
            get { return Parent == null ? "/" : (Parent.Parent == null ? "/" : Parent.FullPath + "/") + Name; }
        }

        /// <summary>The ids from the top folder's child down to this element.</summary>
        public IEnumerable<long> IdPath
        {
            get { return Parent == null ? Enumerable.Empty<long>() : Parent.IdPath.Concat(new[] { Id }); }
        }
    }

    public partial class RemoteFolder : RemoteElement
    {
        public RemoteFolder(RemoteFolder parent, string name)
            : base(parent, name)
        {
            Children = new List<RemoteElement>();
        }

        public List<RemoteElement> Children { get; private set; }

        public RemoteElement Child(string name)
        {
            lock (Children)
            {
                return Children.FirstOrDefault(child => string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The element at a path ('/' separated, from this folder), or null.</summary>
        public RemoteElement Find(string path)
        {
            RemoteElement element = this;
            foreach (string part in Split(path))
            {
                var folder = element as RemoteFolder;
                element = folder == null ? null : folder.Child(part);
                if (element == null) return null;
            }
            return element;
        }

        public RemoteFolder GetOrCreateFolder(string path)
        {
            RemoteFolder folder = this;
            foreach (string part in Split(path))
            {
                var child = folder.Child(part) as RemoteFolder;
                if (child == null)
                {
                    child = new RemoteFolder(folder, part);
                    lock (folder.Children) folder.Children.Add(child);
                }
                folder = child;
            }
            return folder;
        }

        /// <summary>Stores the bytes as the newest version of the file of that name.</summary>
        public RemoteFile StoreFile(string name, byte[] content, DateTime modified)
        {
            var file = Child(name) as RemoteFile;
            if (file == null)
            {
                file = new RemoteFile(this, name);
                lock (Children) Children.Add(file);
            }
            file.AddVersion(content, modified);
            return file;
        }

        private static IEnumerable<string> Split(string path)
        {
            return (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public partial class RemoteFile : RemoteElement
    {
        public RemoteFile(RemoteFolder parent, string name)
            : base(parent, name)
        {
            Versions = new List<FileVersion>();
        }

        /// <summary>Oldest first; the last one is the file's content.</summary>
        public List<FileVersion> Versions { get; private set; }

        public FileVersion Current
        {
            get { lock (Versions) return Versions.LastOrDefault(); }
        }

        public void AddVersion(byte[] content, DateTime modified)
        {
            lock (Versions)
            {
                if (!IsVersioned) Versions.Clear();
                Versions.Add(new FileVersion(content, modified, DateTime.Now));
            }
        }
    }

    public class FileVersion
    {
        public FileVersion(byte[] content, DateTime modified, DateTime stored)
        {
            Content = content;
            Modified = modified;
            Stored = stored;
        }

        public byte[] Content { get; private set; }
        public DateTime Modified { get; private set; }
        public DateTime Stored { get; private set; }
    }

    /// <summary>A file backup, network location backup or two-way synchronization task.</summary>
    public partial class SyncRoot : ServiceObject, ISynchronizationRoot
    {
        public long Id { get; set; }
        public IBardLocalPath LocalPath { get; set; }
        public IBardVisualRemotePath TargetRemotePath { get; set; }
        public bool TwoWaySync { get; set; }
        public bool Compression { get; set; }
        public EncryptionType Encrypted { get; set; }
        public long FilterID { get; set; }
        public long? ScheduleID { get; set; }
        public bool ForceVSS { get; set; }
        public bool ForceHashsum { get; set; }
        public int? CredentialsId { get; set; }
        public long? DatabaseID { get; set; }

        public bool Accept(BackupTaskVisitor visitor)
        {
            return visitor.VisitTask(this);
        }
    }

    /// <summary>The backup of one database of a SQL Server.</summary>
    public partial class DatabaseTask : ServiceObject, IDatabaseBackupTask
    {
        public long Id { get; set; }
        public string Server { get; set; }
        public string DatabaseName { get; set; }
        public IBardVisualRemotePath TargetRemotePath { get; set; }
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

    /// <summary>The settings of the backups of one SQL Server.</summary>
    public partial class DatabaseServerTask : ServiceObject, IDatabaseServerTask
    {
        public string Server { get; set; }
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

        public bool Accept(BackupTaskVisitor visitor)
        {
            return visitor.VisitTask(this);
        }
    }
}
