// Stand-in for the background service: reads the seed data (service-data.xml) into the service's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.TaskScheduler;
using IBardCoreStructure.TaskScheduler.Enums;
using Utils.Helpers;

namespace StandInService
{
    /// <summary>A logon profile saved on this machine for a Windows user.</summary>
    public class SavedProfile
    {
        public string Login { get; set; }
        public string Sid { get; set; }
        public string Password { get; set; }

        /// <summary>The GUI of the Windows user logs on with it by itself.</summary>
        public bool AutoLoginGui { get; set; }

        /// <summary>The service logs on with it by itself.</summary>
        public bool AutoLoginService { get; set; }

        /// <summary>Removed from the GUI's list while the service still logs on with it.</summary>
        public bool RemovedFromGui { get; set; }
    }

    public partial class ServiceData
    {
        public ServiceData()
        {
            Root = new RemoteFolder(null, string.Empty);
            Accounts = new List<Account>();
            Profiles = new List<SavedProfile>();
        }

        /// <summary>The service's remote tree ("/"): one folder per account, named by its login.</summary>
        public RemoteFolder Root { get; private set; }

        public List<Account> Accounts { get; private set; }
        public List<SavedProfile> Profiles { get; private set; }
        public Urls Urls { get; private set; }

        public Account FindAccount(string login)
        {
            return Accounts.FirstOrDefault(account => string.Equals(account.Login, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The folder of this machine that holds the network locations: "network" beside the data file.</summary>
        public static string NetworkFolder { get; private set; }

        /// <summary>
        /// The network locations are this machine's file system: \\server\share\dir is the folder
        /// server/share/dir of the network folder; any other path is itself.
        /// </summary>
        public static string OnThisMachine(IBardLocalPath path)
        {
            return path is SmbLocalPath
                ? Path.Combine(new[] { NetworkFolder }.Concat(path.FullPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray())
                : path.FullPath;
        }

        /// <summary>
        /// Relative local paths are taken from the data file's folder; the SID "*" is the Windows user
        /// that runs the service.
        /// </summary>
        public static ServiceData Load(string file)
        {
            var data = new ServiceData();
            XElement service = XDocument.Load(file).Root;
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            NetworkFolder = Path.Combine(folder, "network");
            XElement links = service.Element("links");
            data.Urls = new Urls
            {
                CreateAccountURL = (string)links.Attribute("createAccount"),
                PasswordRecoveryURL = (string)links.Attribute("passwordRecovery"),
                HelpURL = (string)links.Attribute("help"),
                FAQURL = (string)links.Attribute("faq"),
                Pricing = (string)links.Attribute("pricing"),
                UpgradeAccountType = (string)links.Attribute("upgrade"),
                ToSQLServerAdditionsLinksURL = (string)links.Attribute("sqlServerAdditions"),
                VssErrorMoreInfoFaqURL = (string)links.Attribute("vssFaq")
            };
            foreach (XElement element in service.Elements("account"))
            {
                data.Accounts.Add(LoadAccount(element, folder, data.Root));
            }
            LoadFiles(data, service);
            LoadUpdate(data, service, folder);
            foreach (XElement element in service.Elements("profile"))
            {
                data.Profiles.Add(new SavedProfile
                {
                    Login = (string)element.Attribute("login"),
                    Sid = Sid((string)element.Attribute("sid")),
                    Password = data.FindAccount((string)element.Attribute("login")).Password,
                    AutoLoginGui = (bool?)element.Attribute("autoLoginGui") ?? false,
                    AutoLoginService = (bool?)element.Attribute("autoLoginService") ?? false
                });
            }
            return data;
        }

        private static Account LoadAccount(XElement element, string folder, RemoteFolder serviceRoot)
        {
            var account = new Account((string)element.Attribute("login"), (string)element.Attribute("password"), serviceRoot)
            {
                SessionLimit = (int?)element.Attribute("sessionLimit") ?? 1
            };
            Account.LoadSpace(account, element);
            foreach (XElement computer in element.Elements("computer"))
            {
                account.OtherComputers[(string)computer.Attribute("sid")] = (string)computer.Attribute("name");
            }
            LoadFolder(account.Root, element);
            Account.LoadSettings(account, element);
            foreach (XElement schedule in element.Elements("schedule"))
            {
                account.Schedules.Add(LoadSchedule(account, schedule));
            }
            foreach (XElement filter in element.Elements("filter"))
            {
                long id = (long)filter.Attribute("id");
                Account.UseId(id);
                account.Filters.Add(new FilterData(id, (bool?)filter.Attribute("default") ?? false)
                {
                    Name = (string)filter.Attribute("name"),
                    IsNamedProfile = true,
                    ExtensionFilter = (string)filter.Attribute("extensions")
                });
            }
            foreach (XElement task in element.Elements("fileTask"))
            {
                long id = (long)task.Attribute("id");
                Account.UseId(id);
                account.Roots.Add(new SyncRoot
                {
                    Id = id,
                    LocalPath = IBardLocalPath.Wrap(Path.Combine(folder, (string)task.Attribute("local"))),
                    TargetRemotePath = IBardVisualRemotePath.Wrap((string)task.Attribute("remote")),
                    ScheduleID = (long?)task.Attribute("schedule"),
                    FilterID = (long?)task.Attribute("filter") ?? 0,
                    TwoWaySync = (bool?)task.Attribute("twoWay") ?? false
                });
            }
            foreach (XElement task in element.Elements("databaseTask"))
            {
                long id = (long)task.Attribute("id");
                Account.UseId(id);
                account.DatabaseTasks.Add(new DatabaseTask
                {
                    Id = id,
                    Server = (string)task.Attribute("server"),
                    DatabaseName = (string)task.Attribute("database"),
                    TargetRemotePath = IBardVisualRemotePath.Wrap((string)task.Attribute("remote")),
                    ScheduleId = (long?)task.Attribute("schedule") ?? 0
                });
                if (account.ServerTasks.All(server => server.Server != (string)task.Attribute("server")))
                {
                    account.ServerTasks.Add(new DatabaseServerTask
                    {
                        Server = (string)task.Attribute("server"),
                        TargetRemotePath = IBardVisualRemotePath.Wrap((string)task.Attribute("remote")),
                        ScheduleId = (long?)task.Attribute("schedule") ?? 0
                    });
                }
            }
            LoadTasks(account, element);
            return account;
        }

        private static void LoadFolder(RemoteFolder folder, XElement element)
        {
            foreach (XElement child in element.Elements("folder"))
            {
                LoadFolder(folder.GetOrCreateFolder((string)child.Attribute("name")), child);
            }
            foreach (XElement file in element.Elements("file"))
            {
                folder.StoreFile((string)file.Attribute("name"), Encoding.UTF8.GetBytes(file.Value), DateTime.Now);
            }
        }

        private static Schedule LoadSchedule(Account account, XElement element)
        {
            var schedule = new Schedule { Id = (long)element.Attribute("id"), Name = (string)element.Attribute("name") };
            Account.UseId(schedule.Id);
            foreach (XElement trigger in element.Elements("trigger"))
            {
                Trigger loaded;
                switch ((string)trigger.Attribute("kind"))
                {
                    case "weekly":
                        loaded = new WeeklyTrigger
                        {
                            WeeksInterval = (int?)trigger.Attribute("weeks") ?? 1,
                            WeekDays = (DaysOfTheWeek)Enum.Parse(typeof(DaysOfTheWeek), (string)trigger.Attribute("days"))
                        };
                        break;
                    case "onIdle":
                        loaded = new OnIdleTrigger { IdleTime = (int?)trigger.Attribute("minutes") ?? 10 };
                        break;
                    default:
                        loaded = new DailyTrigger { DaysInterval = (int?)trigger.Attribute("days") ?? 1 };
                        break;
                }
                loaded.Id = (long)trigger.Attribute("id");
                loaded.BeginTime = TimeSpan.Parse((string)trigger.Attribute("begin") ?? "00:00", CultureInfo.InvariantCulture);
                loaded.RepeatInterval = new RepeatInterval();
                Account.UseId(loaded.Id);
                schedule.Triggers.Add(loaded);
            }
            return schedule;
        }

        private static string Sid(string sid)
        {
            return sid == "*" ? WindowsPrincipalHelper.UserSid : sid;
        }
    }
}
