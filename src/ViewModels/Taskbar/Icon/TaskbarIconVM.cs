/*
 * Backs the tray icon: its visibility, tooltip, current icon, balloon tip, progress popup and
 * click handling. LoginService events, subscribed in the injection method, drive the popup. A
 * successful login builds, opens and shows a new PopupToolTipVM, and logging out drops it and
 * hides it. Left click and double click both run OpenMainWindow, which picks the login, splash or
 * main window from the login state and the startup initialization status. OnRegister registers the
 * balloon tip and context menu view models, and OnOpen shows the icon with the disabled icon.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IBardCoreStructure.HighLevelLogic;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Lifecycle.Transfers;
using iBardWpfClient.ViewModels.Taskbar.ContextMenu;
using iBardWpfClient.ViewModels.Windows;
using Unity;

namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    public class TaskbarIconVM : BaseViewModel 
    {
        private string _toolTipText = "iBard24";
        private bool _visible;
        private bool _showPopup;
        
        private ICommand _onDoubleClickCommand;
        private ICommand _onLeftClickCommand;
        private IconVM _iconVM;
        private BalloonTipVM _balloonTipVM;
        private PopupToolTipVM _popupVM;
        private OnClickAction _onClickAction;
        private AppStartupMonitoringService _startupMonitoringService;
        private LoginService _loginService;
        /// <summary>
        /// Holds the splash window's current Closed handler so the same delegate instance can be
        /// detached later.
        /// </summary>
        private EventHandler _openMainWindowAfterStartup;

        /// <summary>
        /// Unity calls this after construction. Until it runs, login events are not handled and
        /// _startupMonitoringService is unset, which OpenMainWindow reads.
        /// </summary>
        [InjectionMethod]
        public void Inject(LoginService loginService, AppStartupMonitoringService startupMonitoringService)
        {
            _startupMonitoringService = startupMonitoringService;
            _loginService = loginService;
            _loginService.LogingSuccessful += OnLoginSuccessful;
            _loginService.LogingOut += OnLogingOut;
        }

        /// <summary>
        /// Each command is created on its first read, and both run the same OpenMainWindow action.
        /// </summary>
        public ICommand OnLeftClickCommand => LazyInit(ref _onLeftClickCommand, () => new RelayCommand(OpenMainWindow));
        public ICommand OnDoubleClickCommand => LazyInit(ref _onDoubleClickCommand, () => new RelayCommand(OpenMainWindow));

        public IconVM IconVM
        {
            get { return _iconVM; }
            set
            {
                // An animated icon being replaced is stopped before the swap, and the incoming
                // icon is put into its static state.
                var asAnimatedIconVM = _iconVM as AnimatedIconVM;
                if (asAnimatedIconVM != null)
                {
                    asAnimatedIconVM.StopAnimation();
                }
                _iconVM = value;
                _iconVM.SetStatic();
                RaisePropertyChanged(() => IconVM);
            }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set { Set(() => ToolTipText, ref _toolTipText, value);}
        }
        
        public bool Visible
        {
            get { return _visible; }
            // Set returns true only on an actual change, so Visibility is re-raised only then.
            set { if(Set(() => Visible, ref _visible, value)) RaisePropertyChanged(() => Visibility); }
        }

        public Visibility Visibility
        {
            get
            {
                // A false flag maps to Hidden, never to Collapsed.
                if (_visible == false)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
            set
            {
                // Any value other than Visible, Hidden or Collapsed alike, clears the flag. Both
                // notifications are raised even if nothing changed.
                _visible = value == Visibility.Visible;
                RaisePropertyChanged(() => Visibility);
                RaisePropertyChanged(() => Visible);
            }
        }

        public BalloonTipVM BalloonTip => _balloonTipVM;

        public OnClickAction OnLeftClickAction
        {
            get { return _onClickAction; }
            set { Set(() => OnLeftClickAction, ref _onClickAction, value);}
        }

        public PopupToolTipVM PopupVM
        {
            get { return _popupVM; }
            set
            {
                _popupVM = value;
                if (value != null)
                {
                    // Every property change on the popup is forwarded as notifications for both
                    // percentage properties. A null value is stored without subscribing.
                    _popupVM.PropertyChanged += (sender, args) =>
                    {
                        RaisePropertyChanged(() => DownloadPercentage);
                        RaisePropertyChanged(() => UploadPercentage);
                    };
                }
                RaisePropertyChanged(() => PopupVM);
            }
        }

        public event EventHandler<ValueChangedEventArgs<bool>> ShowPopupChanged;
        public int UploadPercentage => 0;

        public int DownloadPercentage => 0;

        public bool ShowPopup
        {
            get { return _showPopup; }
            // ShowPopupChanged fires on every assignment, even when the value is unchanged, and
            // before the property notification.
            set
            {
                var oldValue = _showPopup;
                _showPopup = value;
                OnShowPopupChanged(oldValue, _showPopup);
                RaisePropertyChanged(() => ShowPopup);
            }
        }

        #region Registration
        /// <summary>
        /// Resolving the balloon tip here means BalloonTip is non-null only after registration.
        /// </summary>
        protected override void OnRegister()
        {
            VMContainer.RegisterViewModel<BalloonTipVM, BalloonTipVM>();
            _balloonTipVM = VMContainer.Resolve<BalloonTipVM>();

            VMContainer.RegisterViewModel<ContextMenuVM, ContextMenuVM>();
        }
        #endregion
        protected override void OnOpen()
        {
            Visibility = Visibility.Visible;
            // Assigning through IconVM stops any animated icon still showing and makes the
            // disabled icon static.
            IconVM = IconVMsStorage.DisabledIconVM;
            
        }

        private void OnLogingOut(object sender, EventArgs args)
        {
            // Clearing PopupVM first leaves no popup published when ShowPopupChanged reports
            // true→false.
            PopupVM = null;
            ShowPopup = false;
        }

        private void OnLoginSuccessful(object sender, LogingEndedEventArgs e)
        {
            // Each sign-in builds a fresh popup and opens it before publishing it through PopupVM.
            // The session's status view model is registered first: the popup follows the one that
            // the main window's status panel opens.
            VMContainer.RegisterViewModel<StatusVM, StatusVM>();
            // The constructor resolves StatusVM, so the registration above must come first.
            var popup = new PopupToolTipVM();
            popup.Open();
            PopupVM = popup;
            ShowPopup = true;
        }

        private void OpenMainWindow()
        {
            // Everything is resolved on each click. Both windows are set to Normal before
            // branching, so a minimized window comes back restored.
            var startupVm = ModelContainer.Resolve<SplashWindowVM>();
            var loginService = ModelContainer.Resolve<LoginService>();

            var mainLoginVM = VMContainer.Resolve<LoginWindowVM>();
            var mainWindowVm = VMContainer.Resolve<MainWindowVM>();
            mainLoginVM.WindowState = WindowState.Normal;
            mainWindowVm.WindowState = WindowState.Normal;
            // Only OpenProgressPopup is handled; any other action throws
            // ArgumentOutOfRangeException.
            switch (OnLeftClickAction)
                {
                case OnClickAction.OpenProgressPopup:
                    // Not logged in: only the login window opens.
                    if (loginService.LoginState == LoginState.NotLogged)
                    {
                        mainLoginVM.Open();
                        return;
                    }
                    if (loginService.LoginState == LoginState.Logged)
                    {
                        // Logged in but startup still initializing: the splash window opens. Once
                        // startup has completed, the main window opens on its default tab.
                        if (_startupMonitoringService.InitializationStatus != InitializationStatus.Completed)
                        {
                            startupVm.Open();
                        }
                        else
                        {
                            mainWindowVm.Open();
                            mainWindowVm.SwitchToDefaultTab();
                        }
                        return;
                    }
                    // While login is still in progress, the main window opens once the startup
                    // window closes. A later click replaces the Closed handler, which removes itself.
                    if (loginService.LoginState== LoginState.Logging
                        && _startupMonitoringService.InitializationStatus != InitializationStatus.Completed)
                    {
                        // Removing first keeps a previous handler from staying attached alongside
                        // the new one. Removing a null delegate does nothing.
                        startupVm.Closed -= _openMainWindowAfterStartup;
                        _openMainWindowAfterStartup = (o, e) =>
                        {
                            startupVm.Closed -= _openMainWindowAfterStartup;
                            mainWindowVm.Open();
                            mainWindowVm.SwitchToDefaultTab();
                        };
                        startupVm.Closed += _openMainWindowAfterStartup;
                        startupVm.Open();
                        return;
                    }
                    // Logging with initialization already completed, or any other state, opens
                    // nothing; only the window states were changed.
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            

        }

        /// <summary>
        /// Closes the popup view model if one exists. PopupVM and ShowPopup are left as they are.
        /// </summary>
        internal void PopupClosed()
        {
            if (_popupVM != null)
                _popupVM.Close();
        }

        private void OnShowPopupChanged(bool oldValue, bool newValue)
        {
            // Copying the event to a local first keeps a concurrent unsubscribe from turning it
            // null between the check and the call.
            var handler = ShowPopupChanged;
            if (handler != null)
            {
                handler(this, new ValueChangedEventArgs<bool>(oldValue, newValue));
            }
        }
    }
}
