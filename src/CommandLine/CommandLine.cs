/*
 * Parses command-line options into a ParametersHandler and then sends one remoting task to the
 * background service: either database backup tasks built from the -s, -dbname, -u, -p, -a and -l
 * options, or a synchronization-trigger task for -tid. Options are applied in argument order, and
 * each server-scoped option edits the most recently added server model. For database backups the
 * GUI is started if its named mutex is missing, and the code waits on a named event before
 * sending. Failures are printed to both output streams and turned into exit codes, and every
 * registered remoting channel is removed at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using IBardCommon;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using Mono.Options;
using ServiceClientCommon.API;
using Language;
using ServiceClientCommon;
using Utils;

namespace iBardWpfClient.CommandLine
{
    public class CommandLine
    {
        /// <summary>
        /// Milliseconds to wait for the remoting-ready event, i.e. 10 seconds.
        /// </summary>
        private const int RemotingLongWaitTimeout = 10000;
        public static void ProcessArgs(IEnumerable<string> args)
        {
            ParametersHandler handler = new ParametersHandler();

            // Mono.Options calls each callback as its option is met, in argument order.
            // Server-scoped options write to the last model added by -s, so -s must come first:
            // '-d -s A -dbname x -s B -dbname y' yields two models, A with database x and B with
            // y, while '-d -dbname x' throws ServerNameNotSet during parsing.
            OptionSet p = new OptionSet()
                .Add("h|?|help", v => handler.ShowHelp())
                .Add("d|database", v => handler.SetDatabaseBackup(v))
                .Add("b|backup", v => { })
                .Add("p=|password=", v => handler.SetPassword(v))
                .Add("u=|user=", v => handler.SetUser(v))
                .Add("a=|auth=", v => handler.SetAuthenticationType(v))
                .Add("s=|server=", v => handler.AddServer(v))
                .Add("l=|local|localPath=", v => handler.SetLocalPath(v))
                .Add("dbname=", v => handler.AddDatabase(v))
                .Add("workingdirectory", var => ShowWd())
                .Add("v|version", v => ShowVersion() )
                .Add("tId=|tid=|triggerId=", v => handler.RaiseSynchronizationNeed(v) );
            try
            {
                // Exceptions thrown from the callbacks, such as ServerNameNotSet or the
                // ArgumentException for a non-numeric trigger id, end in the generic catch with
                // exit code 1.
                p.Parse(args);
                // Error is true whenever neither -d nor -tid enabled an action, so runs that only
                // ask for help, the version or the working directory also end here with the help
                // text.
                if (handler.Error)
                {
                    handler.ShowHelp();
                    return;
                }
                if (handler.ExclusiveAction)
                {
                    return;
                }
                // Activator.GetObject returns a proxy without contacting the service, so an
                // unreachable service shows up at AddTask as a RemotingException and exit code 3.
                ServiceAPI serviceAPI = GetServiceApi();
                if (handler.DatabaseBackupEnabled)
                {
                    // The wait result is not checked in this branch, so the tasks are sent once
                    // the event is signalled or the 10 seconds pass.
                    StartGUIIfDown();
                    WaitForRemoting(RemotingLongWaitTimeout);

                    // With -d but no -s, one task with a default DBBackupData is sent; otherwise
                    // one task per server model.
                    if (handler.Models.Count == 0)
                    {
                        serviceAPI.AddTask(new AddDBTask(new DBBackupData()));
                    }
                    else
                    {
                        foreach (DBBackupData model in handler.Models)
                        {
                            var addDbTask = new AddDBTask(model);
                            serviceAPI.AddTask(addDbTask);
                        }

                    }
                    Console.WriteLine("Database task added succesfully");
                }
                else if(handler.RaiseSynchronizationNeedEnabled)
                {
                    // Unlike the database branch, the GUI is not started here, and a timed-out
                    // wait ends the run with no task and the default exit code 0.
                    if (!WaitForRemoting(RemotingLongWaitTimeout))
                    {
                        // return if service is not installed. Don't run backup task
                        return;
                    }

                    // handler.User holds the -u value and is sent as the task's profile hash;
                    // without -u it is null.
                    var raiseSynchronizationNeedTask = new RaiseSynchronizationNeedTask(handler.SynchronizationNeedData, handler.User);
                    serviceAPI.AddTask(raiseSynchronizationNeedTask);

                    
                    Console.WriteLine("Task added succesfully");
                }
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                Console.Error.Write(re.Message);
                Console.Write(re.Message);
                // Exit code 3 marks remoting failures; other exceptions give exit code 1.
                Environment.ExitCode = 3;
            }
            catch (Exception e)
            {
                Console.Error.Write(e.Message);    
                Console.Write(e.Message);    
                Environment.ExitCode = 1;
            }
            finally
            {
                // Runs on every path, including the early returns, so the channel registered by
                // GetServiceApi is always unregistered.
                foreach (var registeredChannel in System.Runtime.Remoting.Channels.ChannelServices.RegisteredChannels)
                {
                    System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(registeredChannel);
                }
            }
        }

        /// <summary>
        /// Prints the version of the entry assembly, the executable that started the process.
        /// </summary>
        private static void ShowVersion()
        {
            Console.WriteLine(string.Format("{0} Version:", "iBard24"));
            var version = GetAssemblyVersion();
            Console.WriteLine(version);
        }

        private static Version GetAssemblyVersion()
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            System.Reflection.AssemblyName assemblyName = assembly.GetName();
            var version = assemblyName.Version;
            return version;
        }

        private static void ShowWd()
        {
            // CodeBase gives this assembly's location as a URI string, not the process's current
            // directory.
            Console.WriteLine(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
        }

        /// <summary>
        /// Waits up to timeout milliseconds for the global ready event; true if it was signalled in
        /// time, false on timeout.
        /// </summary>
        private static bool WaitForRemoting(int timeout)
        {
            var guiReady = RemotingEventCreator.CreateCommonEvent("Global\\1IB24RemotingReady1");
            return guiReady.WaitOne(timeout);
        }

        /// <summary>
        /// The GUI counts as running when a mutex with this name exists; OpenExisting throws
        /// WaitHandleCannotBeOpenedException when it does not.
        /// </summary>
        private static bool IsGuiStarted()
        {
            try
            {
                Mutex.OpenExisting("1IBardClient1");
                return true;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Launches IBardClient.exe from this assembly's directory and returns at once; readiness
        /// is left to WaitForRemoting.
        /// </summary>
        private static void StartGUIIfDown()
        {
            if (IsGuiStarted())
                return;
            string clipath;
            var ibardPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            clipath = Path.Combine(ibardPath, "IBardClient.exe");
            Process.Start(clipath);
        }

        /// <summary>
        /// Registers the configurator's client channel with security checking off (the false
        /// argument) and returns a proxy for the object published as 'ServiceAPI' on port 9091.
        /// </summary>
        private static ServiceAPI GetServiceApi()
        {
            var configurator = IBardChannelConfigurator.GetCurrentConfigurator();

            var channel = configurator.ConfigureClientChannel();

            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(channel, false);

            var serviceName = "ServiceAPI";

            var port = 9091;
            var uri = configurator.GetChannelUri(port);
            return (ServiceAPI)Activator.GetObject(typeof(ServiceAPI), uri + "/" + serviceName);
        }

    }

    /// <summary>
    /// Collects option values as Mono.Options calls its setters. Models holds one DBBackupData per
    /// -s, and the two Enabled flags decide which task ProcessArgs sends, database backup being
    /// checked first.
    /// </summary>
    internal class ParametersHandler
    {
        private string _user;
        private bool _helpShown;

        public ParametersHandler()
        {
            Models = new List<DBBackupData>();
            SynchronizationNeedData = null;
            IBardClientApplicationReqired = false;
        }

        public RaiseSynchronizationNeedData SynchronizationNeedData { get; set; }

        public List<DBBackupData> Models { get; set; }

        public bool DatabaseBackupEnabled { get; set; }

        public bool Error
        {
            get { return !DatabaseBackupEnabled && !RaiseSynchronizationNeedEnabled; }
        }

        public bool IBardClientApplicationReqired { get; private set; }

        public string User
        {
            get { return _user; }
        }

        /// <summary>
        /// Indicates that exclusive task is performed. Every additional ariguments should be ignored
        /// </summary>
        public bool ExclusiveAction { get; set; }

        public bool RaiseSynchronizationNeedEnabled { get; set; }

        /// <summary>
        /// Always the last model added; throws ServerNameNotSet when no -s has been seen, so every
        /// setter using it needs a preceding server.
        /// </summary>
        private DBBackupData Model
        {
            get
            {
                if (Models.Count == 0)
                    throw new ServerNameNotSet();
                return Models[Models.Count - 1];
            }
        }

        /// <summary>
        /// Relative paths are resolved against the current directory, e.g. 'bak' run from C:\work
        /// becomes C:\work\bak; rooted paths are kept.
        /// </summary>
        public void SetLocalPath(string v)
        {
            var localPath = v;
            if (!Path.IsPathRooted(v))
            {
                localPath = Path.Combine(Environment.CurrentDirectory, v);
            }
            Model.LocalPath = IBardLocalPath.Wrap(localPath);
        }

        /// <summary>
        /// Each -s starts a new model, so later options apply to this server until the next -s.
        /// </summary>
        public void AddServer(string v)
        {
            Models.Add(new DBBackupData());
            Model.ServerName = v;
        }

        public void SetAuthenticationType(string v)
        {
            // Case-insensitive: 'User' or 'USER' selects user/password login; any other value sets
            // false.
            Model.UserLoginAuthorization = (v.ToLower() == "user");
        }

        public void SetUser(string v)
        {
            _user = v;
            // Once -tid has been parsed the value is only kept for the task's profile hash; if -u
            // comes before -tid, Model is read and throws unless a -s preceded it.
            if (!RaiseSynchronizationNeedEnabled)
            {
                Model.User = v;
            }
        }

        public void AddDatabase(string v)
        {
            Model.Database.Add(v);
        }

        public void SetPassword(string v)
        {
            Model.Password = v;
        }

        public void ShowHelp()
        {
            // Help is printed once, though both the help option and the error check ask for it.
            if (_helpShown) return;
            _helpShown = true;
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Linia komend {0}. Sposób użycia: ibardcli.exe [Parametry]", "iBard24"));
            sb.AppendLine("h|?|help wyświetla tą pomoc");
            sb.AppendLine("d|database włącza kreatora backupu bazy danych.");
            sb.AppendLine("b|backup włącza backup pliku/katalogu ( not implemented )");
            sb.AppendLine("p=|password= ustawia hasło do serwera. Używane tylko w przypadku autentykacji windows.");
            sb.AppendLine("u=|user= ustawia użytkownika. Używane tylko w przypadku autentykacji windows.");
            sb.AppendLine("a=|auth= sposób autoryzacji. Ustawienie 'User' powoduje wykorzystanie autentyckaji przez nazwę użytkownika/hasło. Gdy brak lub parametr nieprawidłowy to przymowana jest autentykacja windows");
            sb.AppendLine("s=|server= Nazwa serwera");
            sb.AppendLine("l=|local|localPath= Ścieżka lokalna");
            sb.AppendLine("dbname= Nazwa bazy danych");
            Console.WriteLine(sb.ToString());
            IBardClientApplicationReqired = false;
        }

        public void SetDatabaseBackup(string v)
        {
            // Mono.Options passes a non-null value when the flag is given and null for its
            // disabling form such as '-d-'.
            DatabaseBackupEnabled = (v != null);
            IBardClientApplicationReqired = true;
        }

        /// <summary>
        /// Enables the trigger task and creates its data before parsing, then throws when the value
        /// is not a 64-bit integer, which aborts option parsing: '-tid=42' sets TriggerID 42,
        /// '-tid=abc' throws.
        /// </summary>
        internal void RaiseSynchronizationNeed(string v)
        {
            RaiseSynchronizationNeedEnabled = true;
            SynchronizationNeedData = new RaiseSynchronizationNeedData();
            long tid;
            if(Int64.TryParse(v, out tid))
            {
                SynchronizationNeedData.TriggerID = tid;
                return;
            }

            throw new ArgumentException("Parameter -rsn not valid for schedule Id"); 
        }
    }

    /// <summary>
    /// Serializable so it can be passed by value through the remoting proxy in ServiceAPI.AddTask.
    /// </summary>
    [Serializable]
    internal class RaiseSynchronizationNeedTask : APITask
    {
        private readonly RaiseSynchronizationNeedData _raiseSynchronizationNeedData;

        /// <summary>
        /// The base receives the creation time plus 15 minutes; ProfileHash is the -u value used to
        /// find the logged-in user.
        /// </summary>
        public RaiseSynchronizationNeedTask(RaiseSynchronizationNeedData raiseSynchronizationNeedData, string profileHash)
            : base(DateTime.Now + TimeSpan.FromMinutes(15))
        {
            _raiseSynchronizationNeedData = raiseSynchronizationNeedData;
            ProfileHash = profileHash;
            RunWithoutGUI = true;
        }

        public override string Name
        {
            get { return "RaiseSynchronizationNeedTask"; }
        }

        public string ProfileHash { get; set; }

        public override void Run(IServiceAdministrator serviceAdministrator)
        {
            // Runs the trigger with the found user's background synchronization and SQL Server
            // backup settings, logging the background synchronization value before and after.
            var serviceFacade = serviceAdministrator.FindLoggedUser(ProfileHash);

            Logger.WriteText(string.Format("Running synchronization task with BSM = {0}", serviceFacade.BackgroundSynchronization));
            serviceFacade.ScheduleFacade.RunTrigger(_raiseSynchronizationNeedData.TriggerID, serviceFacade.BackgroundSynchronization, serviceFacade.SQLServerBackup);
            Logger.WriteText(string.Format("After running synchronization task with BSM = {0}", serviceFacade.BackgroundSynchronization));
        }


        public override IBardCoreStructure.HighLevelLogic.CheckTaskResult CheckTask(IServiceAdministrator serviceAdministrator)
        {
            // A base rejection wins; otherwise the task is deferred with CheckLater until a user
            // with this profile hash is logged in, and only then returns Ok.
            if (base.CheckTask(serviceAdministrator) == IBardCoreStructure.HighLevelLogic.CheckTaskResult.Rejected)
                return IBardCoreStructure.HighLevelLogic.CheckTaskResult.Rejected;

            if (serviceAdministrator.FindLoggedUser(ProfileHash) == null)
                return IBardCoreStructure.HighLevelLogic.CheckTaskResult.CheckLater;

            return IBardCoreStructure.HighLevelLogic.CheckTaskResult.Ok;
        }
    }
}
