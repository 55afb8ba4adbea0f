/*
 * Drives the login window. It keeps the user name, password and saved-profile bindings, checks
 * them through the indexer, and passes credentials to LoginService to log on and start the
 * service. Results come back through LoginService events that are subscribed in OnFirstOpen.
 * Success raises LogedIn. Failure goes to OnLogingFailed, which turns the exception into an error
 * message, a dialog, or an error kept for the next OnOpened. OnFirstOpen also starts an automatic
 * logon and cancels opening the window while it runs. Inject must supply the services before any
 * of these steps.
 */
namespace iBardWpfClient.ViewModels.Windows
{
    #region Using directives

    using System;
    using System.Linq;
    using System.Windows.Input;


    using GalaSoft.MvvmLight.CommandWpf;
    using global::Language;
    using IBardCore;
    using IBardCore.Communication.WebServices.Exceptions;

    using IBardCoreStructure.RemoteCommunication;
    using IBardCoreStructure.RemoteCommunication.Exceptions;
    using IBardCoreStructure.RemoteCommunication.Exceptions.CriticalExceptions;

    using iBardWpfClient.Infrastructure;
    using iBardWpfClient.Services;
    using iBardWpfClient.Services.Lifecycle;
    using iBardWpfClient.ViewModels.Dialogs;
    using iBardWpfClient.ViewModels.General;
    using iBardWpfClient.ViewModels.Helpers;
    using iBardWpfClient.ViewModels.Helpers.Collections;
    using iBardWpfClient.ViewModels.Items;
    using iBardWpfClient.ViewModels.Modals;
    using iBardWpfClient.ViewModels.Taskbar.ContextMenu;
    using iBardWpfClient.ViewModels.Taskbar.Icon;
    using iBardWpfClient.ViewModels.Workspaces.Settings;

    using Unity;

    using ServiceClientCommon.Exceptions;

    using Utils;
    using Utils.Helpers;
    using Utils.Reflection;

    #endregion

    /// <summary>
    /// Describes logic for managing Login window
    /// </summary>
    public class LoginWindowVM : WindowViewModel
    {
        #region Commands

        /// <summary>
        /// Command toggling visibility of proxy settings
        /// </summary>
        public ICommand ShowProxySettingsCommand
        {
            get
            {
                return this.LazyInit(ref _showProxySettingsCommand, () => new RelayCommand(
                    () => { ShowProxySettings = !ShowProxySettings; }));
            }
        }

        /// <summary>
        /// Command executed on clicking Login button
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // The command is created once and cached in _loginCommand.
                return this.LazyInit(ref _loginCommand, () => new RelayCommand(
                    () =>
                        {
                            // When UseLogin is false, OK only closes the window and no logon is
                            // attempted.
                            if (UseLogin)
                            {
                                // Turning on ErrorVisibility makes the EnableLogin getter take
                                // HasError into account, so the binding is refreshed right away.
                                ErrorVisibility = true;
                                RaisePropertyChanged(() => EnableLogin);
                                // Logon starts only when ErrorCollection, filled by the indexer,
                                // has no errors.
                                if (!ErrorCollection.HasError)
                                {
                                    ViewModels.Lifecycle.AfterLoginVM.ExplicitLogIn = true;
                                    // This uses the instance stored by the last read of the
                                    // ProxySettingsVM binding.
                                    _proxySettingsVM.SaveProperties();
                                    LogIn();
                                }                             
                            }
                            else
                            {
                                Close();
                            }
                        }));
            }
        }
        #endregion Commands

        #region Fields

        // Fields storing values of bindings
        private string _errorMessage;

        /// <summary>
        /// The collection is replaced as a whole by OnOpen and OnProfileRemoved and is never edited
        /// in place.
        /// </summary>
        private SavedCredentialsCollection _profiles = new SavedCredentialsCollection();

        private string _password = "";

        private string _userName = "";

        private bool _enableTyping = true;

        private bool _useLogin = true;

        private bool _enableLogin;

        private bool _enableSettings;

        private bool _showProxySettings;

        private SavedCredentialsVM _selectedProfile;

        private ICommand _showProxySettingsCommand;

        private ICommand _loginCommand;

        private ProxySettingsVM _proxySettingsVM;

        private Exception _loginFailedException;

        private TaskbarIconVM _taskbarIconVm;

        private SplashWindowVM _splashVm;

        private LoginService _loginService;

        private LinksService _linksService;

        private AppStartupMonitoringService _startupMonitoringService;

        /// <summary>
        /// Ten asterisks stand in the password box while a saved profile is selected; LogIn then
        /// uses the profile's stored credentials instead.
        /// </summary>
        private static string FakedPassword = new string('*', 10);
        #endregion Fields

        #region Injected properties

        /// <summary>
        /// Unity calls this after construction. Subscribing to ProfileRemoved here means profile
        /// removals reach this view model even before it opens.
        /// </summary>
        [InjectionMethod]
        public void Inject(LoginService loginService, LinksService linksService,
            AppStartupMonitoringService startupMonitoringService, TaskbarIconVM taskbarIconVm, SplashWindowVM splashVm)
        {
            _splashVm = splashVm;
            _taskbarIconVm = taskbarIconVm;
            _startupMonitoringService = startupMonitoringService;
            _loginService = loginService;
            _loginService.ProfileRemoved += OnProfileRemoved;
            _linksService = linksService;
        }
        #endregion Injected properties

        #region Bindings

        /// <summary>
        /// Related to URL of Create Account
        /// </summary>
        public string CreateAccountURL
        {
            get { return _linksService.LinkUrls.CreateAccountURL; }
        }

        /// <summary>
        /// Related to URL of Password Recovery
        /// </summary>
        public string PasswordRecoveryURL
        {
            get { return _linksService.LinkUrls.PasswordRecoveryURL; }
        }

        /// <summary>
        /// Gets iBard version.
        /// </summary>
        /// <value>The version.</value>
        public string Version
        {
            get
            {
                return string.Format("ver. {0}", AppService.Version);
            }
        }

        /// <summary>
        /// Binding for collection of saved credentials stored localy profiles.
        /// </summary>
        [IgnoreDuringRefresh]
        public SavedCredentialsCollection Profiles
        {
            get
            {
                return _profiles;
            }
        }

        /// <summary>
        /// Related to the response on the question if use Login or Guest mode
        /// </summary>
        
        public bool UseLogin
        {
            get
            {
                return _useLogin;
            }
            set
            {
                Set(() => UseLogin, ref _useLogin, value);
            }
        }

        /// <summary>
        /// Gets or sets selected user credentials.
        /// </summary>
        /// <value>
        /// The selected user credentials.
        /// </value>
        public SavedCredentialsVM SelectedProfile
        {
            get
            {
                return _selectedProfile;
            }
            set
            {
                _selectedProfile = value;
                // Choosing a profile fills in the placeholder so EnableLogin's non-empty password
                // check passes, and clearing the selection empties the password.
                Password = _selectedProfile != null ? FakedPassword : string.Empty;
                Set(() => SelectedProfile, ref _selectedProfile, value); ;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to save selected credentials in profile.
        /// </summary>
        /// <value>
        /// <c>true</c> if save profile; otherwise, <c>false</c>.
        /// </value>
        public bool SaveProfile { get; set; }

        /// <summary>
        /// Binding for the User name
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                // While a profile is selected, typed input is ignored and the profile's Login is
                // stored instead.
                Set(() => UserName, ref _userName, (SelectedProfile != null) ? SelectedProfile.Login : value);
            }
        }

        /// <summary>
        /// Binding for the password
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                Set(() => Password, ref _password, value);
            }
        }

        /// <summary>
        /// Binding for login button
        /// </summary>
        public bool EnableLogin
        {
            get
            {
                // Enabled only if the _enableLogin flag is set, errors are hidden or absent, and
                // both fields are non-empty. For example, after OK sets ErrorVisibility with an
                // empty password error recorded, HasError makes this false.
                return _enableLogin && (!ErrorVisibility || !HasError) &&
                       !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(UserName);
            }
            set
            {
                Set(() => EnableLogin, ref _enableLogin, value);
            }
        }

        /// <summary>
        /// Binding for proxy settings visibility
        /// </summary>
        public bool ShowProxySettings
        {
            get
            {
                return _showProxySettings;
            }
            set
            {
                Set(() => ShowProxySettings, ref _showProxySettings, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable typing].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable typing]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableTyping
        {
            get { return _enableTyping; }
            set { Set(() => EnableTyping, ref _enableTyping, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable settings].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable settings]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableSettings
        {
            get { return _enableSettings; }
            set { Set(() => EnableSettings, ref _enableSettings, value); }
        }

        /// <summary>
        /// Binding for proxy settings view model.
        /// </summary>
        public ProxySettingsVM ProxySettingsVM
        {
            get
            {
                // Every read resolves a ProxySettingsVM, reloads its properties, and keeps it so
                // OKCommand can save it.
                _proxySettingsVM = VMContainer.Resolve<ProxySettingsVM>();
                _proxySettingsVM.LoadProperties();
                return _proxySettingsVM;
            }
        }

        #endregion Bindings

        #region Events

        /// <summary>
        /// Executed when LogedIn event is raised.
        /// </summary>
        public event EventHandler<EventArgs> LogedIn;

        /// <summary>
        /// Fires the <see cref="E:LogedIn"/> event.
        /// </summary>
        private void OnLogedIn()
        {
            // The event is null when nothing has subscribed, so it is checked before being raised.
            if (LogedIn != null)
            {
                LogedIn(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Executed when LogedOut event is raised.
        /// </summary>
        public event EventHandler<EventArgs> LogedOut;

        /// <summary>
        /// Fires the <see cref="E:LogedOut"/> event.
        /// </summary>
        private void OnLogedOut()
        {
            if (LogedOut != null)
            {
                LogedOut(this, EventArgs.Empty);
            }
        }

        #endregion Events

        #region Overriden methods

        /// <summary>
        /// Raises the <see cref="E:InitialOpen" /> event.
        /// </summary>
        protected override void OnFirstOpen()
        {
            // Controls start enabled, and the LoginService success and failure events are routed
            // to OnLogedIn and OnLogingFailed.
            SetControlsAvailability(true);
            AddEventHandlers();
            // After a successful logon the login window stays hidden; with autostart the main
            // window is also kept from opening.
            _loginService.LoginSuccessfulOneTimeAction = () =>
                                                         {
                                                             CancelOpen = true;

                                                             // Hide own MainWindow if autostart feature is enabled
                                                             if (Program.Autostart)
                                                             {
                                                                 var mainWindow = VMContainer.Resolve<MainWindowVM>();
                                                                 mainWindow.CancelOpen = true;
                                                             }
                                                         };
            // After a failed logon the login window opens so the user can try again.
            _loginService.LoginFailedOneTimeAction = Open;

            // Startup monitoring reports the logging stage before the automatic logon starts.
            _startupMonitoringService.InitializationStatus = InitializationStatus.Logging;

            // A non-null result means an automatic logon is under way, so opening is cancelled and
            // the one-time actions decide later whether the window appears.
            var autoLoginCancel = _loginService.BeginTryToLogOnAutomaticallyAndStartService();
            CancelOpen = autoLoginCancel != null;
        }

        /// <summary>
        /// Raises the <see cref="E:Open" /> event.
        /// </summary>
        protected override void OnOpen()
        {
            // SaveProfile is reset to true on every open, whatever the user chose before.
            SaveProfile = true;

            // When opening was cancelled, the splash screen stays and the fields are not filled.
            if (!CancelOpen)
            {
                CloseSplash();
                ShowProxySettings = false;
                _profiles = _loginService.LoadSavedCredentials();
                RaisePropertyChanged(() => Profiles);
                // A default is chosen only when no profile is already selected.
                if (SelectedProfile == null)
                {
                    string sid = WindowsPrincipalHelper.UserSid;
                    var default_profile = _loginService.GetDefaultProfile(sid);
                    // The service's default profile for this Windows SID is only checked for null.
                    // The profile actually selected is the first one in _profiles flagged
                    // IsDefault, and none is selected if no entry is flagged.
                    if (default_profile != null)
                    {
                        foreach (var profile in _profiles.Where(credentials => credentials.IsDefault))
                        {
                            SelectedProfile = profile;
                            // The backing fields are written directly, which skips the UserName
                            // and Password setters and their change notifications.
                            _userName = SelectedProfile.Login;
                            _password = FakedPassword;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Opened" /> event.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();

            // An error saved by OnLogingFailed is shown once when the window has opened, then
            // cleared so it does not show again.
            if (_loginFailedException != null)
            {
                MessageBoxHelper.ShowError(_loginFailedException);
                _loginFailedException = null;
            }
        }

        #endregion Overriden methods

        #region CredentialsManegement methods

        /// <summary>
        /// Logs to web service with selected credentials.
        /// </summary>
        public void LogIn(string sidToLogout = null)
        {
            // The taskbar icon switches to the animated in-progress icon until a handler replaces
            // it.
            _taskbarIconVm.IconVM = IconVMsStorage.LogingInProgressIconVM;
            IconVMsStorage.LogingInProgressIconVM.StartAnimation();

            IAuthCredentials credentials;
            // A selected profile's saved credentials take priority over typed input. Otherwise
            // plain credentials are built from the typed user name, the current Windows user SID
            // and the password as a char array.
            if (_selectedProfile != null)
            {
                credentials = _selectedProfile.SavedCredentials;
            }
            else
            {
                var password = _password.ToCharArray();
                credentials = new PlainAuthCredentials(_userName, WindowsPrincipalHelper.UserSid, password);
            }

            // Controls stay disabled until OnLogingFailed enables them again; the success path
            // raises LogedIn instead.
            SetControlsAvailability(false);
            // sidToLogout is passed through unchanged and is null unless a caller supplies it.
            _loginService.BeginLogOnAndStartService(credentials, SaveProfile, sidToLogout);
        }

        /// <summary>
        /// Clears login credentials and logs out from web service.
        /// </summary>
        public void Logout()
        {
            // Nothing here waits for the logout call to finish; the UI is reset straight away.
            _loginService.LogoutAsync();

            ViewContainer.Instance.Resolve<ContextMenuVM>().ShowLoginMenuItemAndHideLogout();
            _taskbarIconVm.IconVM = IconVMsStorage.DisabledIconVM;

            UserName = string.Empty;
            Password = string.Empty;
            ErrorVisibility = false;

            // LogedOut is raised last, after the fields are cleared; the handler wired in InitVM
            // then closes windows and reopens this window.
            OnLogedOut();
        }
        #endregion CredentialsManegement methods

        #region Hidden methods

        /// <summary>
        /// Handles Profile removed event of LoginService.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnProfileRemoved(object sender, EventArgs e)
        {
            // The list is reloaded from the service, and SelectedProfile is also refreshed because
            // the removed profile may have been the one selected.
            _profiles = _loginService.LoadSavedCredentials();
            RaisePropertyChanged(() => Profiles);
            RaisePropertyChanged(() => SelectedProfile);
        }

        /// <summary>
        /// All input controls switch together, and errors are shown exactly when the controls are
        /// disabled.
        /// </summary>
        internal void SetControlsAvailability(bool value)
        {
            EnableLogin = value;
            EnableSettings = value;
            EnableTyping = value;
            ErrorVisibility = !value;
        }
        private void OnLogingFailed(LoginFailedEventArgs e)
        {
            // Any failure re-enables the controls and restores the disabled taskbar icon before
            // the exception is handled.
            SetControlsAvailability(true);
            _taskbarIconVm.IconVM = IconVMsStorage.DisabledIconVM;

            var exception = e.ExceptionRaised;

            // One level of ServiceStartException wrapping is removed so the checks below see the
            // underlying cause.
            if (exception is ServiceStartException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            // An expired client is detected through the inner exception. It opens the
            // download-new-version window and shows no error message.
            if (exception.InnerException is ClientExpiredDetailedException)
            {
                var downloadNewVersionWindow = VMContainer.Resolve<DownloadNewVersionVM>();
                downloadNewVersionWindow.Open();
                return;
            }

            // The checks run in order and the first match returns, so each failure produces
            // exactly one response.
            if (exception is WebServiceLogOnFailedException ||
                exception is InvalidCredentialsException)
            {
                ErrorMessage = Resource.NotCorrectLoginData;
                return;
            }

            if (exception is ConnectionLostException)
            {
                ErrorMessage = Resource.NoConnection;
                return;
            }

            if (exception is AccountExpiredException)
            {
                ErrorMessage = Resource.AccountExpiredException;
                return;
            }

            if (exception is AccountTemporaryBlockedException)
            {
                ErrorMessage = Resource.SSOAccountLocked;
                return;
            }

            // A missing-regulations failure shows a dialog built from the exception's redirection
            // URL instead of setting an error message.
            if (exception is MissingArsRegulationsException)
            {
                MissingArsRegulationsException missingArsRegulationsException = exception as MissingArsRegulationsException;
                MessageBoxHelper.ShowMissingArsRegulationsDialog(missingArsRegulationsException.RedirectionUrl);
                return;
            }

            // IsOpened decides only how the session-limit case is handled; other unknown errors
            // are treated the same whether or not the window is open.
            if (IsOpened)
            {
                if (exception is SessionLimitExceededException)
                {
                    var sessionLimitEx = exception as SessionLimitExceededException;
                    // If the server names computers that could be logged out, the remote logout
                    // dialog offers them. Otherwise the exception is logged and a session-limit
                    // message is shown.
                    if (sessionLimitEx.ComputersToLogout.Count > 0)
                    {
                        var remoteLogoutDialog = VMContainer.Resolve<RemoteLogoutVM>();
                        remoteLogoutDialog.SetComputers(sessionLimitEx.ComputersToLogout);
                        remoteLogoutDialog.OpenDialog();
                    }
                    else
                    {
                        Logger.WriteException(exception);
                        ErrorMessage = Resource.EX_SessionLimitExceeded;
                    }
                    return;
                }

                // The exception is kept for OnOpened, logged, and reported at once as an unknown
                // error for the attempted login name.
                _loginFailedException = exception;
                Logger.WriteException(exception);
                MessageBoxHelper.ShowUnknownLoginError(e.Credentials.Login);
            }
            else
            {
                _loginFailedException = exception;
                Logger.WriteException(exception);
                MessageBoxHelper.ShowUnknownLoginError(e.Credentials.Login);
            }
        }

        private void AddEventHandlers()
        {
            _loginService.LogingSuccessful +=
                (sender, args) =>
                    {
                        OnLogedIn();
                    };
            _loginService.LogingFailed += (sender, args) => OnLogingFailed(args);
        }

        private void CloseSplash()
        {
            if (_splashVm != null && _splashVm.IsOpened)
            {
                _splashVm.Close();
            }
        }

        #endregion Hidden methods

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                Set(() => ErrorMessage, ref _errorMessage, value);
            }
        }

        /// <summary>
        /// Validates the Password and UserName fields by updating ErrorCollection, then refreshes
        /// EnableLogin. Only the password error returns a message, because the UserName error is
        /// recorded with the empty result.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = "";
                if (columnName == "Password")
                {
                    if (string.IsNullOrEmpty(Password))
                    {
                        result = Resource.EmptyPassword;
                        ErrorCollection.AddError(columnName, result);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }
                if (columnName == "UserName")
                {
                    if (string.IsNullOrEmpty(UserName))
                    {
                        ErrorCollection.AddError(columnName, result);
                    }
                    else
                    {
                        ErrorCollection.RemoveError(columnName);
                    }
                }
                RaisePropertyChanged(() => EnableLogin);
                OnValidated(null);
                return result;
            }
        }
        /// <summary>
        /// This private property only forwards to base.CancelOpen.
        /// </summary>
        private bool CancelOpen
        {
            get { return base.CancelOpen; }
            set { base.CancelOpen = value; }
        }

        /// <summary>
        /// Clears the selection through the field, so no change notification is raised and the
        /// placeholder password is kept; it also empties the error message.
        /// </summary>
        public void ResetSelectedProfile()
        {
            _selectedProfile = null;
            ErrorMessage = string.Empty;
        }
    }
}
