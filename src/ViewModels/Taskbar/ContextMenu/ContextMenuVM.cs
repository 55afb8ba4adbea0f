/*
 * The tray menu's view model holds two visibility flags that decide which of the login and logout
 * entries the menu shows, plus three commands created on first use. The flags change only through
 * the two Show methods, and AfterLoginVM calls the logout-visible one after a login. Each command
 * resolves its target view model from the container only when it runs.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.ViewModels.Taskbar.ContextMenu
{
    /// <summary>
    /// The tray icon's menu: log in (shows the login window) while logged out, log out while
    /// logged in, and exit.
    /// </summary>
    public class ContextMenuVM : BaseViewModel
    {
        /// <summary>
        /// Starts true, so that before any login the menu offers log in and hides log out.
        /// </summary>
        private bool _isLoginVisible = true;
        private bool _isLogoutVisible;
        private ICommand _loginCommand;
        private ICommand _logoutCommand;
        private ICommand _exitCommand;

        public bool IsLoginVisible
        {
            get { return _isLoginVisible; }
            private set { Set(() => IsLoginVisible, ref _isLoginVisible, value); }
        }

        public bool IsLogoutVisible
        {
            get { return _isLogoutVisible; }
            private set { Set(() => IsLogoutVisible, ref _isLogoutVisible, value); }
        }

        public ICommand LoginCommand
        {
            get { return LazyInit(ref _loginCommand, () => new RelayCommand(() => VMContainer.Resolve<LoginWindowVM>().Open())); }
        }

        public ICommand LogoutCommand
        {
            // Logout goes through the login window's view model, the same path the main window's
            // profile panel uses.
            get { return LazyInit(ref _logoutCommand, () => new RelayCommand(() => VMContainer.Resolve<LoginWindowVM>().Logout())); }
        }

        public ICommand ExitCommand
        {
            // AppVM.Exit closes at once when not logged in; otherwise it waits on a pool thread
            // for the service's logout, for at most ten seconds.
            get { return LazyInit(ref _exitCommand, () => new RelayCommand(() => VMContainer.Resolve<AppVM>().Exit())); }
        }

        /// <summary>
        /// Each Show method sets both flags, so after either call exactly one of the two entries is
        /// visible.
        /// </summary>
        public void ShowLoginMenuItemAndHideLogout()
        {
            IsLoginVisible = true;
            IsLogoutVisible = false;
        }

        public void ShowLogoutMenuItemAndHideLogin()
        {
            IsLoginVisible = false;
            IsLogoutVisible = true;
        }
    }
}
