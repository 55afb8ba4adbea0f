using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Taskbar.ContextMenu;
using iBardWpfClient.ViewModels.Taskbar.Icon;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Views.Helpers;

namespace iBardWpfClient.ViewModels.Lifecycle
{
    /// <summary>
    /// The GUI's part of a successful login (the services' part is AfterLoginService): the tray
    /// shows the logged-in state, the login and splash windows give way to the main window, the
    /// startup counts as completed, and after a login typed by the user the welcome dialog is
    /// offered while the profile's settings ask for it.
    /// </summary>
    public static class AfterLoginVM
    {
        /// <summary>
        /// Set by the login window when the user logs in with the login button; an automatic login
        /// leaves it false. Open clears it.
        /// </summary>
        public static bool ExplicitLogIn { get; set; }

        /// <summary>
        /// Called on the login's worker thread; the work runs on the GUI thread.
        /// </summary>
        public static void Open()
        {
            DispatcherExt.Invoke(() =>
            {
                VMContainer.Resolve<TaskbarIconVM>().IconVM = IconVMsStorage.MainIconVM;
                ViewContainer.Resolve<ContextMenuVM>().ShowLogoutMenuItemAndHideLogin();

                var loginWindowVM = VMContainer.Resolve<LoginWindowVM>();
                if (loginWindowVM.IsOpened)
                {
                    loginWindowVM.Close();
                }

                // Under autostart the login's one-time action has cancelled this open, so the
                // main window stays in the tray.
                var mainWindowVM = VMContainer.Resolve<MainWindowVM>();
                mainWindowVM.Open();
                mainWindowVM.SwitchToDefaultTab();

                ModelContainer.Resolve<AppStartupMonitoringService>().InitializationStatus = InitializationStatus.Completed;
                var splashWindowVM = VMContainer.Resolve<SplashWindowVM>();
                if (splashWindowVM.IsOpened)
                {
                    splashWindowVM.Close();
                }

                if (ExplicitLogIn && ModelContainer.Resolve<SettingsService>().ShowWelcomeWindow)
                {
                    VMContainer.Resolve<WelcomeVM>().Open();
                }
                ExplicitLogIn = false;
            });
        }
    }
}
