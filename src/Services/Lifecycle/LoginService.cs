/*
 * Runs the client's login and logout against the service administrator on thread-pool threads and
 * reports the outcome through events and one-time callbacks. BeginLogOnAndStartService queues
 * LogOnAsyncProc, which logs on, checks regulations and registers the GUI provider with the
 * returned service facade. It then sets LoginState, the startup monitoring status and LoggedUser
 * before raising LogingSuccessful; a failure resets the state to Unlogged and runs the failure
 * callback. The returned IAsyncResult lets a caller wait for the attempt to end. The class also
 * manages saved profiles for the current Windows user and puts a shortcut to the profile's sync
 * folder on the desktop after login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using IBardCommon.Paths;
using IBardCore.Communication.WebServices.Exceptions;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.HighLevelLogic.Exceptions;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using iBardWpfClient.ViewModels.Helpers.Collections;
using iBardWpfClient.ViewModels.Items;
using Language;
using ServiceClientCommon;
using ServiceClientCommon.Exceptions;
using ServiceClientCommon.Wrappers;
using Unity;
using Utils;
using Utils.Helpers;
using WpfUtil;

namespace iBardWpfClient.Services.Lifecycle
{
    public class LoginService : ServiceBase
    {
        #region [private] [fields]

        /// <summary>
        /// Backing stores for the LogingSuccessful and LogingFailed events; LogOnAsyncProc raises
        /// them from the pool thread it runs on.
        /// </summary>
        private readonly ThreadSafeEventWrapper<LogingEndedEventArgs> _logingEnded =
            new ThreadSafeEventWrapper<LogingEndedEventArgs>();

        private readonly ThreadSafeEventWrapper<LoginFailedEventArgs> _logingFailed =
            new ThreadSafeEventWrapper<LoginFailedEventArgs>();

        private readonly ThreadSafeEventWrapper<EventArgs> _profileRemoved = new ThreadSafeEventWrapper<EventArgs>();

        /// <summary>
        /// Raised by OnLoginStarted at the start of BeginLogOnAndStartService, before any work is
        /// queued.
        /// </summary>
        private readonly ThreadSafeEventWrapper<EventArgs> _logingStarted = new ThreadSafeEventWrapper<EventArgs>();
        
        /// <summary>
        /// Each callback runs at most once per assignment, because the Execute methods clear the
        /// field after calling it.
        /// </summary>
        private Action _loginSuccessfulOneTimeAction;
        private Action _loginFailedOneTimeAction;
        /// <summary>
        /// Written from pool threads during login and logout, and read through the LoginState
        /// property.
        /// </summary>
        private LoginState _loginState;

        private IServiceAdministrator _serviceAdministrator;
        private IGuiProvider _guiProvider;
        private IServiceFacade _serviceFacade;

        private AppStartupMonitoringService _appStartupMonitoringService;

        #endregion



        #region [public] [methods]

        /// <summary>
        /// Returns null without starting anything when no default user is saved for the current
        /// Windows SID, so the caller has to check for null before waiting on the result. A user
        /// that is found is logged on with setDefault true.
        /// </summary>
        public IAsyncResult BeginTryToLogOnAutomaticallyAndStartService()
        {
            IAuthCredentials credentials = _serviceAdministrator.ProfilesManager.GetDefaultUser(WindowsPrincipalHelper.UserSid);
            if (credentials == null)
                return null;
            return BeginLogOnAndStartService(credentials, true, null);
        }

        public IAsyncResult BeginLogOnAndStartService(IAuthCredentials credentials, bool setDefault, string sidToLogout)
        {
            OnLoginStarted(new LogingStartedEventArgs(credentials, setDefault));
            AsyncLoginResult result = new AsyncLoginResult();
            // The method returns at once. The handle in result is signalled after LogOnAsyncProc
            // returns, and because that method catches exceptions itself, failed logins also
            // complete the result.
            ThreadPool.QueueUserWorkItem((param0) =>
                                             {
                                                 _appStartupMonitoringService.InitializationStatus = InitializationStatus.Logging;
                                                 _loginState = LoginState.Logging;
                                                 LogOnAsyncProc(credentials, setDefault, sidToLogout);
                                                 result.Complete();
                                             });
            return result;
        }

        /// <summary>
        /// saveCredentials is the setDefault flag of BeginLogOnAndStartService; it is passed to
        /// BeginLogon and copied into every event argument.
        /// </summary>
        private void LogOnAsyncProc(IAuthCredentials authCredentials, bool saveCredentials, String sidToLogout)
        {
            try
            {
                // Turns a missing administrator into an ordinary login failure, handled by the
                // general catch below.
                if (_serviceAdministrator == null)
                    throw new ServiceNotAvaliableException();

                var asyncResult = _serviceAdministrator.BeginLogon(authCredentials, sidToLogout, saveCredentials, null, null);
                // Blocks this pool thread until the logon finishes; EndLogin then yields the
                // service facade that every later step uses.
                asyncResult.AsyncWaitHandle.WaitOne();

                _serviceFacade = _serviceAdministrator.EndLogin(asyncResult);

                // A missing regulation throws here, before the GUI provider is registered, so the
                // attempt ends in the failure path.
                CheckArsRegulations();

                // In a single process the provider object is handed over directly. Otherwise the
                // facade is given HostAddress, and GuiServiceProvider.CurrentGuiProvider holds
                // this provider only for the length of that call; after it,
                // GuiServiceProvider.GuiProvider returns null again.
                if (_serviceAdministrator.SingleProcess)
                {
                    _serviceFacade.RegisterProvider(_guiProvider);
                }
                else
                {
                    GuiServiceProvider.CurrentGuiProvider = _guiProvider;
                    _serviceFacade.RegisterProvider(GuiServiceProvider.HostAddress);
                    GuiServiceProvider.CurrentGuiProvider = null;
                }

                // The state is set to Logged before the one-time action and the success event run,
                // so their code sees a completed login.
                LoggedUser = _serviceFacade.Credentials.Login;
                _loginState = LoginState.Logged;
                _appStartupMonitoringService.InitializationStatus = InitializationStatus.GuiInitialization;

                ExecuteLoginSuccessfulOneTimeAction();
                OnLogingEnded(new LogingEndedEventArgs(authCredentials, saveCredentials));

                // Kept in its own try so that a shortcut failure is only logged; the login has
                // already been reported as successful.
                try
                {
                    if (_serviceFacade.TaskManagementFacade.DefaultTwoWayLocalPath != null)
                        AddShortcutToProfileSyncPath(_serviceFacade.TaskManagementFacade.DefaultTwoWayLocalPath.FullPath, authCredentials.Login);
                }
                catch (Exception exception)
                {
                    Logger.WriteException(exception);
                }
            }
            catch (ServiceStartException exception)
            {
                // For this exception only the message text is logged, not the full exception.
                _loginState = LoginState.Unlogged;
                Logger.WriteText(exception.Message);
                ExecuteLoginFailedOneTimeAction();
                InvokeLoginFailed(new LoginFailedEventArgs(exception, authCredentials, saveCredentials));
            }
            catch (ThreadAbortException exception)
            {   // rethrowing this exception has no meaning here
                // ResetAbort stops the runtime from raising the abort again when this catch ends,
                // so the pool thread returns normally and the result is completed. On this path
                // the failure callback runs but LogingFailed is not raised.
                Thread.ResetAbort();
                _loginState = LoginState.Unlogged;
                Logger.WriteException(exception);
                ExecuteLoginFailedOneTimeAction();
            }
            
            catch (Exception exception)
            {
                // Any other failure ends here and raises LogingFailed, including the
                // ServiceNotAvaliableException and MissingArsRegulationsException thrown above.
                _loginState = LoginState.Unlogged;
                Logger.WriteException(exception);
                ExecuteLoginFailedOneTimeAction();
                InvokeLoginFailed(new LoginFailedEventArgs(exception, authCredentials, saveCredentials));
            }
        }

        private void CheckArsRegulations()
        {
            // A null or empty string means nothing is missing; any other text is carried by the
            // thrown exception.
            var missedRegulations = _serviceFacade.CheckRegulations();
            if(!string.IsNullOrEmpty(missedRegulations))
                throw new MissingArsRegulationsException(missedRegulations);
        }
  
        public void ExecuteLoginSuccessfulOneTimeAction()
        {
            // If the action throws, the field is not cleared, because the reset comes after the
            // call.
            if (_loginSuccessfulOneTimeAction != null)
            {
                _loginSuccessfulOneTimeAction();
                _loginSuccessfulOneTimeAction = null;
            }
        }

        public void ExecuteLoginFailedOneTimeAction()
        {
            if (_loginFailedOneTimeAction != null)
            {
                _loginFailedOneTimeAction();
                _loginFailedOneTimeAction = null;
            }
        }

        /// <summary>
        /// Errors from UnRegisterProvider are only logged, so they do not keep the returned result
        /// from completing.
        /// </summary>
        public IAsyncResult LogoutAsync()
        {
            AsyncLoginResult result = new AsyncLoginResult();
            ThreadPool.QueueUserWorkItem((param0) =>
                                             {
                                                 // LogingOut is raised before the state changes to
                                                 // Unlogged, so its handlers still see the previous
                                                 // state.
                                                 OnLogingOut();
                                                 _loginState = LoginState.Unlogged;
                                                 try
                                                 {
                                                     _serviceFacade.UnRegisterProvider(_guiProvider);
                                                 }
                                                 catch (Exception exception)
                                                 {
                                                     Logger.WriteException(exception);
                                                 }
                                                 
                                                 result.Complete();
                                             });

            return result;
        }

        public event EventHandler<EventArgs> LogingOut;

        public void OnLogingOut()
        {
            if (LogingOut != null)
                LogingOut(this, EventArgs.Empty);
        }

        public void OnProfileRemoved()
        {
            if (_profileRemoved != null)
                _profileRemoved.Raise(this, EventArgs.Empty);
        }

        public IAuthCredentials GetDefaultProfile(string userSid)
        {
            return _serviceAdministrator.ProfilesManager.GetDefaultUser(userSid);
        }

        /// <summary>
        /// Builds one view model per saved profile of the current Windows user and marks the one
        /// equal to the default profile, which is fetched once beforehand. Each item's RemoveAction
        /// is wired to RemoveProfile, so removing an entry from the list goes through the
        /// confirmation dialog.
        /// </summary>
        public SavedCredentialsCollection LoadSavedCredentials()
        {
            IList<IAuthCredentials> authCredentialsList = _serviceAdministrator.ProfilesManager.GetProfiles(WindowsPrincipalHelper.UserSid);
            IAuthCredentials default_credentials = GetDefaultProfile(WindowsPrincipalHelper.UserSid);
            SavedCredentialsCollection credentialsCollection =
                new SavedCredentialsCollection(authCredentialsList,
                    item =>
                    {
                       var isDefault = (item.Equals(default_credentials));
                       return new SavedCredentialsVM(item, isDefault) { RemoveAction = RemoveProfile };
                    }
                );
            return credentialsCollection;
        }

        public void RemoveProfile(SavedCredentialsVM credential)
        {
            // Nothing is removed unless the user answers Yes in the dialog shown by the GUI
            // provider.
            var result = _guiProvider.ShowRemoveProfileConfirmation(credential.Login);

            if (result == YesNoDialogResult.Yes)
            {
                _serviceAdministrator.ProfilesManager.RemoveCredentialsByLogin(credential.Login, WindowsPrincipalHelper.UserSid,false);
                // Raised only after a confirmed removal.
                OnProfileRemoved();
            }
        }

        public bool IsDefaultProfile(IAuthCredentials credentials)
        {
            IAuthCredentials default_credentials = GetDefaultProfile(WindowsPrincipalHelper.UserSid);
            // Calls Equals on the argument, so a null credentials argument throws
            // NullReferenceException.
            return credentials.Equals(default_credentials);
        }

        /// <summary>
        /// These accessors forward to the thread-safe wrappers, so subscribing and unsubscribing go
        /// through the wrapper objects rather than a plain delegate field.
        /// </summary>
        public event EventHandler<LogingEndedEventArgs> LogingSuccessful
        {
            add { _logingEnded.AddHandler(value); }
            remove { _logingEnded.RemoveHandler(value); }
        }

        public event EventHandler<LoginFailedEventArgs> LogingFailed
        {
            add { _logingFailed.AddHandler(value); }
            remove { _logingFailed.RemoveHandler(value); }
        }

        public event EventHandler<EventArgs> ProfileRemoved
        {
            add { _profileRemoved.AddHandler(value); }
            remove { _profileRemoved.RemoveHandler(value); }
        }

        /// <summary>
        /// Event wykonywany po pozytywnym zakończeniu procesu logowania
        /// po wykonaniu eventu variable ustawiane jest na null
        /// </summary>
        public Action LoginSuccessfulOneTimeAction
        {
            get { return _loginSuccessfulOneTimeAction; }
            set { _loginSuccessfulOneTimeAction = value; }
        }

        /// <summary>
        /// Event wykonywany po błędnym zakończeniu procesu
        /// po wykonaniu eventu variable ustawiane jest na null
        /// </summary>
        public Action LoginFailedOneTimeAction
        {
            get { return _loginFailedOneTimeAction; }
            set { _loginFailedOneTimeAction = value; }
        }

        /// <summary>
        /// Set from the facade's credentials on a successful login; LogoutAsync does not clear it.
        /// </summary>
        public string LoggedUser { get; set; }

        public LoginState LoginState
        {
            get { return _loginState; }
            set { _loginState = value; }
        }

        /// <summary>
        /// Null until the first successful EndLogin.
        /// </summary>
        public IServiceFacade ServiceFacade
        {
            get { return _serviceFacade; }
        }

        #endregion

        #region [private] [methods]

        private void OnLoginStarted(LogingStartedEventArgs eventArgs)
        {
            _logingStarted.Raise(this, eventArgs);
        }

        private void OnLogingEnded(LogingEndedEventArgs e)
        {
            _logingEnded.Raise(this, e);
        }

        private void InvokeLoginFailed(LoginFailedEventArgs e)
        {
            // The exception is logged here before the LogingFailed handlers run.
            HandleLoginFailedException(e);
            _logingFailed.Raise(this, e);
        }

        /// <summary>
        /// Only EJBException and WebException are logged in full, and ServiceNotAvaliableException
        /// as a message line; other exception types are not logged by this method.
        /// </summary>
        private void HandleLoginFailedException(LoginFailedEventArgs e)
        {
            Exception exc = e.ExceptionRaised;
            if (exc is EJBException)
                Logger.WriteException(exc);
            if (exc is WebException)
                Logger.WriteException(exc);
            if (exc is ServiceNotAvaliableException)
                Logger.WriteText("Handling " + exc.Message);
        }


        #endregion

        #region [DI] Methods

        /// <summary>
        /// Unity calls this after construction. The GUI provider received here is the one
        /// LoginService later registers with the service facade.
        /// </summary>
        [InjectionMethod]
        public void Inject(IServiceAdministrator serviceAdministrator, IGuiProvider guiProvider, AppStartupMonitoringService appStartupMonitoringService)
        {
            _serviceAdministrator = serviceAdministrator;
            _guiProvider = guiProvider;
            _appStartupMonitoringService = appStartupMonitoringService;
        }

        #endregion

   
        /// <summary>
        /// Minimal IAsyncResult for the pool-thread work. It carries no state, and its manual-reset
        /// event stays signalled once completed, so waiters that start before or after Complete all
        /// return.
        /// </summary>
        private class AsyncLoginResult : IAsyncResult
        {
            public object AsyncState
            {
                get { return null; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return _event; }
            }

            public bool CompletedSynchronously
            {
                // The work always runs on a pool thread, never on the caller's.
                get { return false; }
            }

            public bool IsCompleted { get; private set; }

            public void Complete()
            {
                // IsCompleted is set before the event is signalled, so a waiter woken by the event
                // already sees true.
                IsCompleted = true;
                _event.Set();
            }

            private readonly ManualResetEvent _event = new ManualResetEvent(false);
        }

        #region Creating shortcut

        /// <summary>
        /// Add profiled shortcut without creating empty shortcut
        /// </summary>
        public void AddShortcutToProfileSyncPath(string profileSyncPath, string userName)
        {
            // The icon comes from IBardClient.exe beside this assembly. If it is not there, the
            // folder one level up is used without a further check: for an assembly in A\B that
            // means A\B\IBardClient.exe, then A\IBardClient.exe.
            string parent = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            string iconLocation = Path.Combine(parent, "IBardClient.exe");
            if (!File.Exists(iconLocation))
            {
                parent = Directory.GetParent(parent).FullName;
                iconLocation = Path.Combine(parent, "IBardClient.exe");
            }

            DirectoryInfo desktopDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));

            List<string> possibleDesktopDirs = new List<string> { desktopDir.FullName };
            // On systems later than Windows XP, when the desktop's parent folder has a subfolder
            // named Links, the shortcut is also placed there, after the desktop.
            if (WindowsVersioning.IsSystemHigherThanWindowsXP() && desktopDir.Parent.GetDirectories().Any(d => d.Name == @"Links"))
            {
                possibleDesktopDirs.Add(Path.Combine(desktopDir.Parent.FullName, "Links"));
            }

            foreach (var df in possibleDesktopDirs)
            {
                string shortcutLocation = Path.Combine(df, string.Format("{0}.lnk", Resource.SyncFolderShortcut));

                var shell = new IWshRuntimeLibrary.WshShell();

                // Check whether the existing default shortcut already belongs to this user
                if (File.Exists(shortcutLocation))
                {
                    // If an existing default-named shortcut already has this user's description,
                    // nothing more is needed. The return ends the whole method, so any remaining
                    // folder, such as Links, is skipped too.
                    var link = ((IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutLocation));

                    if (link.Description == string.Format(Resource.SyncFolderShortcutProfiledDescription, userName))
                    {
                        return;
                    }

                    // Another user's default shortcut is left alone and a user-specific name is
                    // tried instead; if that file also exists, the method likewise returns.
                    shortcutLocation = Path.Combine(df, string.Format("{0}.lnk",
                        string.Format(Resource.SyncFolderShortcutProfiled, userName)));

                    if (File.Exists(shortcutLocation))
                        return;
                }

                // CreateShortcut only builds the object for the path; the .lnk file is written
                // when Save is called.
                var shortcut = ((IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutLocation)); // Create new

                shortcut.TargetPath = profileSyncPath;
                shortcut.Description = string.Format(Resource.SyncFolderShortcutProfiledDescription, userName);
                shortcut.IconLocation = iconLocation;
                shortcut.Save();
            }
        }

        #endregion
    }

    /// <summary>
    /// Common event data for login events: the credentials used and the setDefault flag passed to
    /// BeginLogOnAndStartService.
    /// </summary>
    public class LogingEventArgs : EventArgs
    {
        public bool SetDefault { get; set; }

        public IAuthCredentials Credentials { get; set; }

        public LogingEventArgs(IAuthCredentials credentials, bool setDefault)
        {
            Credentials = credentials;
            SetDefault = setDefault;
        }
    }

    public class LogingStartedEventArgs : LogingEventArgs
    {
        public LogingStartedEventArgs(IAuthCredentials credentials, bool setDefault)
            : base(credentials, setDefault)
        {
        }
    }

    /// <summary>
    /// Carries the exception that ended the attempt; HandleLoginFailedException inspects its type
    /// to choose what to log.
    /// </summary>
    public class LoginFailedEventArgs : LogingEventArgs
    {
        private readonly Exception _exceptionRaised;

        public LoginFailedEventArgs(Exception exceptionRaised, IAuthCredentials credentials, bool setDefault)
            : base(credentials, setDefault)
        {
            _exceptionRaised = exceptionRaised;
        }

        public Exception ExceptionRaised
        {
            get { return _exceptionRaised; }
        }
    }

    public class LogingEndedEventArgs : LogingEventArgs
    {
        public LogingEndedEventArgs(IAuthCredentials credentials, bool setDefault)
            : base(credentials, setDefault)
        {
        }
    }
}
