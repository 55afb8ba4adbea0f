/*
 * Edits the client's proxy settings on a local copy and writes them to the service administrator
 * only on Save or OK. On open the copy is loaded from the administrator and all four commands are
 * disabled. Each later edit stores into the copy, raises its change and enables or disables OK and
 * Save from validation, while Cancel and Restore become available. Restore reloads the saved
 * values over the edits, OK saves and closes the main window, and Cancel closes without saving.
 * The only validation rule checks the port while a proxy is in use.
 */
using IBardCoreStructure.Proxy;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.Helpers;
using iBardWpfClient.ViewModels.General;
using WpfUtil.Interactiviti;
using WpfUtil;
using Unity;

namespace iBardWpfClient.ViewModels.Workspaces.Settings
{
    public class ProxySettingsVM : TabViewModel
    {
        private DelegateCommand<object> _restoreSettingsCommand;
        private DelegateCommand<object> _oKCommand;
        private DelegateCommand<object> _cancelCommand;
        private DelegateCommand<object> _saveSettingsCommand;

        private ServiceClientCommon.IServiceAdministrator _serviceAdministrator;
        private IProxyProperties _proxyProperties;
        private LoginService _loginService;

        /// <summary>
        /// Unity calls this after construction to supply the administrator and login service;
        /// LoadProperties and IsLoggedIn need them.
        /// </summary>
        [InjectionMethod]
        public void Inject(ServiceClientCommon.IServiceAdministrator serviceAdministrator, LoginService loginService)
        {
            _serviceAdministrator = serviceAdministrator;
            _loginService = loginService;
        }

        public DelegateCommand<object> SaveSettingsCommand
        {
            get
            {
                return this.LazyInit(ref _saveSettingsCommand,
                                     () =>
                                     new DelegateCommand<object>(param => SaveProperties())
                    );
            }
        }

        public DelegateCommand<object> RestoreSettingsCommand
        {
            get
            {
                return this.LazyInit(ref _restoreSettingsCommand,
                                     () =>
                                     new DelegateCommand<object>(param =>
                                                                     {
                                                                         // Discards edits by reloading from the
                                                                         // administrator, then calls
                                                                         // RaisePropertyChangeForEach; command availability
                                                                         // is left as it was.
                                                                         LoadProperties();
                                                                         RaisePropertyChangeForEach();
                                                                     }));
            }
        }

        public DelegateCommand<object> OKCommand
        {
            get
            {
                return this.LazyInit(ref _oKCommand,
                                     () =>
                                     new DelegateCommand<object>(param =>
                                                                     {
                                                                         SaveProperties();
                                                                         CloseMainWindowVM();
                                                                     }));
            }
        }

        public DelegateCommand<object> CancelCommand
        {
            get
            {
                return this.LazyInit(ref _cancelCommand,
                                     () => new DelegateCommand<object>(param => CloseMainWindowVM())
                    );
            }
        }

        public string ProxyHost
        {
            get { return _proxyProperties.ProxyHost; }
            set
            {
                _proxyProperties.ProxyHost = value;
                RaisePropertyChanged(() => ProxyHost);
                // Every edit re-runs validation and enables or disables OK and Save together;
                // Cancel and Restore are enabled.
                SetSaveCommandAvailbility(Validate());
            }
        }

        public string ProxyPort
        {
            get
            {
                // Port 0 stands for no port and is shown as an empty box.
                if (_proxyProperties.ProxyPort != default(int))
                    return _proxyProperties.ProxyPort.ToString();
                return string.Empty;
            }
            set
            {
                int val;
                // Text that does not parse as an int stores 0: "abc" and "" both become 0 and read
                // back as empty, while "70000" or "-5" are stored and fail validation when
                // proxied.
                var flag = int.TryParse(value, out val);
                _proxyProperties.ProxyPort = flag ? int.Parse(value) : 0;
                RaisePropertyChanged(() => ProxyPort);
                SetSaveCommandAvailbility(Validate());
            }
        }

        /// <summary>
        /// The raw numeric port, read by the validation rule and by SaveProperties.
        /// </summary>
        public int ProxyPort_
        {
            get { return _proxyProperties.ProxyPort; }
        }

        public bool IsProxed
        {
            get
            {
                return _proxyProperties.IsProxed;
            }
            set
            {
                // The flag is stored before the fields are cleared, so the port rule already sees
                // no proxy while the clearing setters revalidate.
                _proxyProperties.IsProxed = value;
                if (!value)
                {
                    ProxyHost = string.Empty;
                    ProxyPort = string.Empty;
                    IsAuthenticationRequired = false;
                }
                RaisePropertyChanged(() => IsProxed);
                // With no proxy, OK and Save are enabled whatever validation says.
                SetSaveCommandAvailbility(!IsProxed || Validate());
            }
        }

        public bool IsAuthenticationRequired
        {
            get
            {
                return _proxyProperties.IsAuthenticationRequired;
            }
            set
            {
                // Turning authentication off empties password and user first, each through its
                // setter.
                if (!value)
                {
                    PasswordAuth = string.Empty;
                    UserAuth = string.Empty;
                }
                _proxyProperties.IsAuthenticationRequired = value;
                RaisePropertyChanged(() => IsAuthenticationRequired);
                SetSaveCommandAvailbility(Validate());
            }
        }

        public string UserAuth
        {
            get
            {
                return _proxyProperties.UserAuth;
            }
            set
            {
                _proxyProperties.UserAuth = value;
                RaisePropertyChanged(() => UserAuth);
                SetSaveCommandAvailbility(Validate());
            }
        }

        public string PasswordAuth
        {
            get
            {
                return _proxyProperties.PasswordAuth;
            }
            set
            {
                _proxyProperties.PasswordAuth = value;
                RaisePropertyChanged(() => PasswordAuth);
                SetSaveCommandAvailbility(Validate());
            }
        }

        public bool IsLoggedIn
        {
            // True only in the Logged state; no change is raised for it here.
            get { return _loginService.LoginState == LoginState.Logged; }
        }

        #region Validation

        protected override void InitValidation()
        {
            AddValidationRule("ProxyPort", () =>
            {
                // Ports outside 1 to 65535 are an error only while a proxy is on; returning null
                // means no error.
                if (ProxyPort_ <= 0 || ProxyPort_ > 65535)
                {
                    if (IsProxed)
                    {
                        return Language.Resource.ProxyPortIsInvalid;
                    }
                }
                return null;
            });
        }
        #endregion

        protected override void OnOpen()
        {
            LoadProperties();
            // Commands stay off until the first edit, so an untouched form cannot be saved.
            DisableAllCommands();
            ErrorVisibility = true;
        }

        public void LoadProperties()
        {
            // The administrator's values are copied field by field into a new object, so edits go
            // to that object until SaveProperties assigns another one to the administrator.
            var temp = _serviceAdministrator.ProxyProperties;
            _proxyProperties = new MiddleLayerSubsystems.Proxy.ProxyProperties()
                                   {
                                       IsProxed = temp.IsProxed,
                                       ProxyHost = temp.ProxyHost,
                                       ProxyPort = temp.ProxyPort,
                                       IsAuthenticationRequired = temp.IsAuthenticationRequired,
                                       PasswordAuth = temp.PasswordAuth,
                                       UserAuth = temp.UserAuth
                                   };
        }
        public void SaveProperties()
        {
            var proxyProperties = new MiddleLayerSubsystems.Proxy.ProxyProperties();

            proxyProperties.IsProxed = IsProxed;

            // An empty host saves the proxy as off even if IsProxed is true.
            if (string.IsNullOrEmpty(ProxyHost))
            {
                proxyProperties.IsProxed = false;
            }
            proxyProperties.ProxyHost = ProxyHost;

            // A port of 0 is saved as 1080; other values pass through unchanged.
            var port = 1080;
            if (ProxyPort_ != default(int))
                port = ProxyPort_;

            proxyProperties.ProxyPort = port;

            proxyProperties.IsAuthenticationRequired = IsAuthenticationRequired;

            proxyProperties.UserAuth = UserAuth;

            // Authentication is saved as off when the user name is empty; the password is still
            // copied.
            if (string.IsNullOrEmpty(proxyProperties.UserAuth))
                proxyProperties.IsAuthenticationRequired = false;

            proxyProperties.PasswordAuth = PasswordAuth;

            _serviceAdministrator.ProxyProperties = proxyProperties;
            // Only Save is disabled after saving; OK, Cancel and Restore keep their state.
            SaveSettingsCommand.CanExecuteProp = false;
        }

        private void SetSaveCommandAvailbility(bool availability)
        {
            OKCommand.CanExecuteProp = availability;
            SaveSettingsCommand.CanExecuteProp = availability;
            // An edit, valid or not, can be cancelled or restored.
            CancelCommand.CanExecuteProp = true;
            RestoreSettingsCommand.CanExecuteProp = true;
        }

        private void DisableAllCommands()
        {
            OKCommand.CanExecuteProp = false;
            CancelCommand.CanExecuteProp = false;
            SaveSettingsCommand.CanExecuteProp = false;
            RestoreSettingsCommand.CanExecuteProp = false;
        }
    }
}
