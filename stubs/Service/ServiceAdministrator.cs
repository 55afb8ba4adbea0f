// Stand-in for the background service: its administrator (logon, saved profiles, paths) and the sign-in stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IBardCore.Communication.WebServices.Exceptions;
using IBardCoreStructure.FunctionalSubsystems.Reporting;
using IBardCoreStructure.Proxy;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.Exceptions.CriticalExceptions;
using ServiceClientCommon;
using ServiceClientCommon.API;

namespace StandInService
{
    /// <summary>
    /// A saved profile as the client sees it: no password leaves the service. The client holds it
    /// by reference (it does not have the service's assembly) and hands it back to log on.
    /// </summary>
    public class StoredCredentials : ServiceObject, IAuthCredentials
    {
        public StoredCredentials(string login, string sid)
        {
            Login = login;
            Sid = sid;
        }

        public string Login { get; private set; }
        public string Sid { get; private set; }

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
            return (Login ?? string.Empty).ToUpperInvariant().GetHashCode();
        }
    }

    /// <summary>The result of a logon, complete when BeginLogon returns.</summary>
    public class LogonResult : ServiceObject, IAsyncResult
    {
        private readonly ManualResetEvent _done = new ManualResetEvent(true);

        public LogonResult(ServiceFacade facade, Exception error, object state)
        {
            Facade = facade;
            Error = error;
            AsyncState = state;
        }

        public ServiceFacade Facade { get; private set; }
        public Exception Error { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _done; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    public partial class ServiceAdministrator : ServiceObject, IServiceAdministrator
    {
        private readonly ServiceData _data;
        private readonly List<ServiceFacade> _logged = new List<ServiceFacade>();
        private readonly string _dataDirectory;
        private IProxyProperties _proxyProperties = new MiddleLayerSubsystems.Proxy.ProxyProperties();

        public ServiceAdministrator(ServiceData data, string dataDirectory)
        {
            _data = data;
            _dataDirectory = dataDirectory;
            Directory.CreateDirectory(UserDataDirectory);
            Directory.CreateDirectory(TempDirectory);
            ProfilesManager = new ProfilesManager(data);
            StaticDataProvider = new StaticDataProvider(data.Urls);
            AutoUpdaterService = new AutoUpdaterService(this);
        }

        /// <summary>The version of the client installed beside the service (the assembly whose tasks the service runs).</summary>
        public static Version ClientVersion
        {
            get { return typeof(iBardWpfClient.Services.AppService).Assembly.GetName().Version; }
        }

        /// <summary>Raised when a user logs on or off: the line the service prints.</summary>
        public event Action<string> Activity;

        public ServiceData Data
        {
            get { return _data; }
        }

        public bool SingleProcess { get { return false; } }
        public string UserDataDirectory { get { return Path.Combine(_dataDirectory, "UserData"); } }
        public string TempDirectory { get { return Path.Combine(_dataDirectory, "Temp"); } }
        public string CurrrentUserDirectory { get { return UserDataDirectory; } }
        public string SharedDataDirectory { get { return _dataDirectory; } }
        /// <summary>The proxy settings, kept by the service; the client gets and sets a copy.</summary>
        public IProxyProperties ProxyProperties
        {
            get { return _proxyProperties; }
            set
            {
                _proxyProperties = value;
                Report(value.IsProxed ? string.Format("proxy set: {0}:{1}", value.ProxyHost, value.ProxyPort) : "proxy turned off");
            }
        }

        public IProfilesManager ProfilesManager { get; private set; }
        public IStaticDataProvider StaticDataProvider { get; private set; }
        public IAutoUpdaterService AutoUpdaterService { get; private set; }

        public IAsyncResult BeginLogon(IAuthCredentials credentials, string sidToLogout, bool saveCredentials, AsyncCallback callback, object state)
        {
            LogonResult result;
            try
            {
                result = new LogonResult(Logon(credentials, sidToLogout, saveCredentials), null, state);
            }
            catch (Exception ex)
            {
                result = new LogonResult(null, ex, state);
            }
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public IServiceFacade EndLogin(IAsyncResult result)
        {
            var logon = (LogonResult)result;
            if (logon.Error != null)
            {
                throw logon.Error;
            }
            return logon.Facade;
        }

        /// <summary>
        /// A client older than the seed data admits is refused. A typed password is checked against
        /// the account; a saved profile logs on with the password kept for it. Where the account's
        /// sessions are used up, a computer named by sidToLogout is logged out to make room.
        /// </summary>
        public ServiceFacade Logon(IAuthCredentials credentials, string sidToLogout, bool saveCredentials)
        {
            if (_data.OldestAdmittedVersion != null && ClientVersion < _data.OldestAdmittedVersion)
            {
                string expired = string.Format("The client {0} is no longer admitted; the oldest admitted is {1}.", ClientVersion, _data.OldestAdmittedVersion);
                throw new WebServiceLogOnFailedException(expired, new ClientExpiredDetailedException(expired));
            }
            Account account = _data.FindAccount(credentials.Login);
            var plain = credentials as PlainAuthCredentials;
            string password = plain != null ? new string(plain.Password) : ((ProfilesManager)ProfilesManager).Password(credentials.Login, credentials.Sid);
            if (account == null || password != account.Password)
            {
                throw new InvalidCredentialsException(Language.Resource.NotCorrectLoginData);
            }
            lock (account)
            {
                if (sidToLogout != null && account.OtherComputers.Remove(sidToLogout))
                {
                    Report(string.Format("computer {0} logged out of {1}", sidToLogout, account.Login));
                }
                if (FindFacade(f => f.Account == account) == null && account.OtherComputers.Count >= account.SessionLimit)
                {
                    throw new SessionLimitExceededException(Language.Resource.EX_SessionLimitExceeded, new Dictionary<string, string>(account.OtherComputers));
                }
            }
            if (saveCredentials && plain != null)
            {
                ((ProfilesManager)ProfilesManager).Save(account.Login, credentials.Sid, password);
            }
            return LogonAccount(account, credentials.Sid);
        }

        /// <summary>Logs the account on for the Windows user, or gives its facade when it is logged on already.</summary>
        public ServiceFacade LogonAccount(Account account, string sid)
        {
            lock (_logged)
            {
                ServiceFacade facade = _logged.FirstOrDefault(f => f.Account == account);
                if (facade == null)
                {
                    facade = new ServiceFacade(this, account, new StoredCredentials(account.Login, sid));
                    _logged.Add(facade);
                    Report(string.Format("logged on: {0} (profile hash {1})", account.Login, account.ProfileHash));
                }
                return facade;
            }
        }

        public IServiceFacade FindLoggedUser(string userHash)
        {
            return FindFacade(f => f.Account.ProfileHash == userHash || f.Credentials.Sid == userHash);
        }

        public IServiceFacade FindLoggedUserWithGUI(string userSid)
        {
            return FindFacade(f => f.Credentials.Sid == userSid && f.HasGui);
        }

        public void RequestRestart()
        {
            Report("restart requested");
        }

        /// <summary>Prints the line and keeps it in the service's log file.</summary>
        public void Report(string line)
        {
            try
            {
                lock (_logged)
                {
                    File.AppendAllText(Path.Combine(SharedDataDirectory, IBardCore.CoreSettings.LogServiceFileName),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, line, Environment.NewLine));
                }
            }
            catch (IOException)
            {
                // A log line that can't be written never stops the service.
            }
            var activity = Activity;
            if (activity != null)
            {
                activity(line);
            }
        }

        private ServiceFacade FindFacade(Func<ServiceFacade, bool> predicate)
        {
            lock (_logged)
            {
                return _logged.FirstOrDefault(predicate);
            }
        }
    }

    public class ServiceAdministratorProvider : ServiceObject, IServiceAdministratorProvider
    {
        public ServiceAdministratorProvider(IServiceAdministrator serviceAdministrator)
        {
            ServiceAdministrator = serviceAdministrator;
        }

        public IServiceAdministrator ServiceAdministrator { get; private set; }
    }

    public class ProfilesManager : ServiceObject, IProfilesManager
    {
        private readonly ServiceData _data;

        public ProfilesManager(ServiceData data)
        {
            _data = data;
        }

        public IAuthCredentials GetDefaultUser(string sid)
        {
            return Credentials(Profiles(p => p.Sid == sid && p.AutoLoginGui).FirstOrDefault());
        }

        public IEnumerable<IAuthCredentials> GetDefaultUsers()
        {
            return Profiles(p => p.AutoLoginService).Select(Credentials).ToList();
        }

        public IList<IAuthCredentials> GetProfiles(string sid)
        {
            return Profiles(p => p.Sid == sid && !p.RemovedFromGui).Select(Credentials).ToList();
        }

        /// <summary>
        /// Without removeServiceLogon, a profile that the service logs on with stays for the
        /// service and leaves the GUI's list only.
        /// </summary>
        public void RemoveCredentialsByLogin(string login, string sid, bool removeServiceLogon)
        {
            lock (_data.Profiles)
            {
                _data.Profiles.RemoveAll(p => Matches(p, login) && p.Sid == sid && (removeServiceLogon || !p.AutoLoginService));
                foreach (SavedProfile profile in _data.Profiles.Where(p => Matches(p, login) && p.Sid == sid))
                {
                    profile.RemovedFromGui = true;
                    profile.AutoLoginGui = false;
                }
            }
        }

        /// <summary>One profile of the Windows user logs the GUI on: setting it clears the others, clearing it clears only that one.</summary>
        public void SetAutoLoginGUI(string login, string sid, bool autoLogin)
        {
            foreach (SavedProfile profile in Profiles(p => p.Sid == sid && (autoLogin || Matches(p, login))))
            {
                profile.AutoLoginGui = autoLogin && Matches(profile, login);
            }
        }

        public void SetAutoLoginService(string login, bool autoLogin)
        {
            foreach (SavedProfile profile in Profiles(p => Matches(p, login)))
            {
                profile.AutoLoginService = autoLogin;
            }
        }

        public string Password(string login, string sid)
        {
            SavedProfile profile = Profiles(p => Matches(p, login) && p.Sid == sid).FirstOrDefault();
            return profile == null ? null : profile.Password;
        }

        public void Save(string login, string sid, string password)
        {
            lock (_data.Profiles)
            {
                SavedProfile profile = _data.Profiles.FirstOrDefault(p => Matches(p, login) && p.Sid == sid);
                if (profile == null)
                {
                    _data.Profiles.Add(profile = new SavedProfile { Login = login, Sid = sid });
                }
                profile.Password = password;
                profile.RemovedFromGui = false;
            }
        }

        private List<SavedProfile> Profiles(Func<SavedProfile, bool> predicate)
        {
            lock (_data.Profiles)
            {
                return _data.Profiles.Where(predicate).ToList();
            }
        }

        private static bool Matches(SavedProfile profile, string login)
        {
            return string.Equals(profile.Login, login, StringComparison.OrdinalIgnoreCase);
        }

        private static IAuthCredentials Credentials(SavedProfile profile)
        {
            return profile == null ? null : new StoredCredentials(profile.Login, profile.Sid);
        }
    }
}
