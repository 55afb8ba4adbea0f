// Stand-in for the maker's general utility library (namespace Utils): logging, events, collections, settings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;

namespace Utils
{
    /// <summary>Writes lines to a log file of this machine (under the temp folder).</summary>
    public static class Logger
    {
        private static readonly object Sync = new object();
        private static string _logFile;

        public static bool IsInitialized
        {
            get { return _logFile != null; }
        }

        /// <summary>The log file; by default iBard/logs/&lt;process name&gt;.log in the temp folder.</summary>
        public static string LogFile
        {
            get { return _logFile ?? (_logFile = DefaultLogFile()); }
            set { _logFile = value; }
        }

        private static string DefaultLogFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "iBard", "logs");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Process.GetCurrentProcess().ProcessName + ".log");
        }

        public static void WriteText(string text)
        {
            try
            {
                lock (Sync)
                {
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                        DateTime.Now, Thread.CurrentThread.ManagedThreadId, text, Environment.NewLine));
                }
            }
            catch (IOException)
            {
                // Logging never breaks the caller.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public static void WriteException(Exception exception, string message = null)
        {
            WriteText((message == null ? string.Empty : message + Environment.NewLine) + exception);
        }

        /// <summary>Logs an exception with the context (for example the logged user) it happened in.</summary>
        public static void WriteException(object context, Exception exception)
        {
            WriteText("[" + context + "] " + exception);
        }
    }

    /// <summary>An event whose handler list may be changed and raised from any thread.</summary>
    public class ThreadSafeEventWrapper<TArgs> where TArgs : EventArgs
    {
        private readonly object _sync = new object();
        private EventHandler<TArgs> _handlers;

        public void AddHandler(EventHandler<TArgs> handler)
        {
            lock (_sync) _handlers += handler;
        }

        public void RemoveHandler(EventHandler<TArgs> handler)
        {
            lock (_sync) _handlers -= handler;
        }

        public void Raise(object sender, TArgs args)
        {
            EventHandler<TArgs> handlers;
            lock (_sync) handlers = _handlers;
            if (handlers != null) handlers(sender, args);
        }
    }

    /// <summary>An event that tells when its first observer arrives and when its last one leaves.</summary>
    public class CountingEventHandler<TArgs> where TArgs : EventArgs
    {
        private readonly object _sync = new object();
        private readonly List<EventHandler<TArgs>> _observers = new List<EventHandler<TArgs>>();

        public event EventHandler FirstObserverAdded;
        public event EventHandler LastObserverRemoved;

        public event EventHandler<TArgs> HandledEvent
        {
            add
            {
                bool first;
                lock (_sync)
                {
                    _observers.Add(value);
                    first = _observers.Count == 1;
                }
                if (first && FirstObserverAdded != null) FirstObserverAdded(this, EventArgs.Empty);
            }
            remove
            {
                bool last;
                lock (_sync)
                {
                    last = _observers.Remove(value) && _observers.Count == 0;
                }
                if (last && LastObserverRemoved != null) LastObserverRemoved(this, EventArgs.Empty);
            }
        }

        public void OnEventHappened(TArgs args)
        {
            EventHandler<TArgs>[] observers;
            lock (_sync) observers = _observers.ToArray();
            foreach (var observer in observers) observer(this, args);
        }
    }

    public enum OnMaxExcededAction
    {
        /// <summary>The oldest element (at the tail) is dropped.</summary>
        Drop,
        /// <summary>Adding beyond the bound throws.</summary>
        Throw
    }

    /// <summary>A linked list that keeps at most a given number of elements.</summary>
    public class BoundedLinkedList<T> : LinkedList<T>
    {
        private readonly int _maxCount;
        private readonly OnMaxExcededAction _action;

        public BoundedLinkedList(int maxCount, OnMaxExcededAction action)
        {
            _maxCount = maxCount;
            _action = action;
        }

        public new LinkedListNode<T> AddFirst(T value)
        {
            if (Count >= _maxCount)
            {
                if (_action == OnMaxExcededAction.Throw) throw new InvalidOperationException("The list is full.");
                RemoveLast();
            }
            return base.AddFirst(value);
        }
    }

    public class EqualityHelper<T>
    {
        public delegate bool EqualityHelperComparer<TItem>(TItem first, TItem second);

        /// <summary>True when obj is a T (not null) that the comparer finds equal to self.</summary>
        public static bool Equals(T self, object obj, EqualityHelperComparer<T> comparer)
        {
            if (ReferenceEquals(self, obj)) return true;
            return obj is T && comparer(self, (T)obj);
        }

        public static int GetHashCode(object key)
        {
            return key == null ? 0 : key.GetHashCode();
        }
    }

    public static class MathUtils
    {
        /// <summary>The current time as a sortable string usable in file names.</summary>
        public static string GetStringedTimestamp()
        {
            return DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
        }
    }

    public static class FileUtils
    {
        public enum ZipEngine
        {
            Sharp,
            System
        }

        /// <summary>Packs the files into one zip archive, each under the matching entry name.</summary>
        public static void CompressMultiZip(ZipEngine engine, string archivePath, string[] paths, string[] names)
        {
            if (File.Exists(archivePath)) File.Delete(archivePath);
            using (ZipArchive archive = ZipFile.Open(archivePath, ZipArchiveMode.Create))
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    string name = names != null && i < names.Length ? names[i] : Path.GetFileName(paths[i]);
                    ZipArchiveEntry entry = archive.CreateEntry(name);
                    // Logs may still be open for writing, so they are read with sharing allowed.
                    using (var source = new FileStream(paths[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var target = entry.Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }
    }

    public enum MessageType
    {
        Information,
        Warning,
        Error
    }

    /// <summary>Icons of a transfer or task state.</summary>
    public enum StatusTypes
    {
        Pending,
        Queued,
        Processing,
        Processing2,
        Processing3,
        Stopped
    }

    /// <summary>Settings of the client on this machine, kept in a file (key=value lines).</summary>
    public class AppConfig
    {
        private static readonly Lazy<AppConfig> LazyInstance = new Lazy<AppConfig>(() => new AppConfig(DefaultPath()));
        private readonly string _path;

        public AppConfig(string path)
        {
            _path = path;
            Values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0) Values[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }

        public static AppConfig Instance
        {
            get { return LazyInstance.Value; }
        }

        public IDictionary<string, string> Values { get; private set; }

        public void SaveAppConfig()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, Values.Select(v => v.Key + "=" + v.Value));
        }

        internal static string DefaultPath()
        {
            return Path.Combine(Path.GetTempPath(), "iBard", "app.config.txt");
        }
    }

    /// <summary>Client settings of the current user that the installer would keep in the registry;
    /// here they live in a small settings file of this machine.</summary>
    public static class RegistryIBardSettingsProxy
    {
        /// <summary>The argument that the start command carries when the system starts the client.</summary>
        public const string AutostartArgument = "/autostart";

        private static string SettingsFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "iBard", "startup.txt");
            }
        }

        /// <summary>The command run at logon, or null when the client does not start with the system.</summary>
        public static string StartupCommand
        {
            get { return File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile).Trim() : null; }
        }

        public static bool IsRunningAtStartup
        {
            get { return !string.IsNullOrEmpty(StartupCommand); }
            set
            {
                if (value)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                    string exe = System.Reflection.Assembly.GetEntryAssembly() != null
                        ? System.Reflection.Assembly.GetEntryAssembly().Location
                        : "IBardClient.exe";
                    File.WriteAllText(SettingsFile, "\"" + exe + "\" " + AutostartArgument);
                }
                else if (File.Exists(SettingsFile))
                {
                    File.Delete(SettingsFile);
                }
            }
        }
    }

    /// <summary>
    /// An event that two processes can share: a named event, and since named events of Mono stay
    /// inside one process, Set also leaves a marker file holding the process id, which waiters in
    /// other processes poll for.
    /// </summary>
    public class CommonEvent : EventWaitHandle
    {
        private const int PollMilliseconds = 100;
        private readonly string _markerFile;

        public CommonEvent(string name)
            : base(false, EventResetMode.ManualReset, name)
        {
            Name = name;
            string fileName = new string(name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            _markerFile = Path.Combine(Path.GetTempPath(), "iBard-event-" + fileName);
        }

        public string Name { get; private set; }

        public string MarkerFile
        {
            get { return _markerFile; }
        }

        public new bool Set()
        {
            File.WriteAllText(_markerFile, Process.GetCurrentProcess().Id.ToString());
            return base.Set();
        }

        public new bool Reset()
        {
            if (File.Exists(_markerFile)) File.Delete(_markerFile);
            return base.Reset();
        }

        public override bool WaitOne()
        {
            return WaitOne(Timeout.Infinite, false);
        }

        public override bool WaitOne(int millisecondsTimeout)
        {
            return WaitOne(millisecondsTimeout, false);
        }

        public override bool WaitOne(TimeSpan timeout)
        {
            return WaitOne((int)timeout.TotalMilliseconds, false);
        }

        public override bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            return WaitOne((int)timeout.TotalMilliseconds, exitContext);
        }

        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                if (base.WaitOne(0, exitContext) || IsSetByLiveProcess()) return true;
                long left = millisecondsTimeout == Timeout.Infinite ? PollMilliseconds : millisecondsTimeout - watch.ElapsedMilliseconds;
                if (left <= 0) return false;
                if (base.WaitOne((int)Math.Min(left, PollMilliseconds), exitContext)) return true;
            }
        }

        private bool IsSetByLiveProcess()
        {
            try
            {
                if (!File.Exists(_markerFile)) return false;
                int pid;
                if (!int.TryParse(File.ReadAllText(_markerFile).Trim(), out pid)) return false;
                using (Process process = Process.GetProcessById(pid))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                // No process with that id runs any more.
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public static class RemotingEventCreator
    {
        /// <summary>An event shared by the processes of this machine (GUI, command line, service).</summary>
        public static CommonEvent CreateCommonEvent(string name)
        {
            return new CommonEvent(name);
        }
    }

    public static class RemotingExtensions
    {
        /// <summary>Runs the action; a failure of the remoting link (the other process went away) is
        /// logged instead of thrown.</summary>
        public static void CatchEvilRemotingException(this Action action)
        {
            try
            {
                action();
            }
            catch (RemotingException ex)
            {
                Logger.WriteException(ex, "Remoting call failed");
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                Logger.WriteException(ex, "Remoting connection failed");
            }
        }
    }
}
