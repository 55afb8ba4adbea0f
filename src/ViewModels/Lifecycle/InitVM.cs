/*
 * Registers the client's view models with VMContainer, wires the login view model's LogedIn and
 * LogedOut events, and makes the login view model the client's main window view model.
 * Registration has to come first, because RegisterLoginAndLogoutEvents and the last step resolve
 * LoginWindowVM and MainWindowVM from the container. After that, control moves through the two
 * handlers: logging in switches the main window view model to MainWindowVM, and logging out
 * switches it back to the login view model and reopens it.
 */
namespace iBardWpfClient.ViewModels.Lifecycle
{
    using iBardWpfClient.Common.Remoting;
    using iBardWpfClient.Infrastructure;
    using iBardWpfClient.ViewModels.Dialogs;
    using iBardWpfClient.ViewModels.Items;
    using iBardWpfClient.ViewModels.Modals;
    using iBardWpfClient.ViewModels.Modals.Actions;
    using iBardWpfClient.ViewModels.Taskbar.Icon;
    using iBardWpfClient.ViewModels.Windows;

    /// <summary>
    /// Describes class which is responsible for initializing application lifecycle
    /// </summary>
    public class InitVM
    {
        /// <summary>
        /// Open this instance and all dependencies.
        /// </summary>
        public void Open()
        {
            // Each view model type is registered under its own type, so later calls resolve it by
            // the concrete class.
            VMContainer.RegisterViewModel<TaskbarIconVM, TaskbarIconVM>();
            VMContainer.RegisterViewModel<LoginWindowVM, LoginWindowVM>();
            VMContainer.RegisterViewModel<RemoteLogoutVM, RemoteLogoutVM>();
            VMContainer.RegisterViewModel<MainWindowVM, MainWindowVM>();
            VMContainer.RegisterViewModel<RenameOrAddFileVM, RenameOrAddFileVM>();
            VMContainer.RegisterViewModel<NewVersionPanelVM, NewVersionPanelVM>();
            VMContainer.RegisterViewModel<NewVersionVM, NewVersionVM>();
            VMContainer.RegisterViewModel<DownloadNewVersionVM, DownloadNewVersionVM>();
            VMContainer.RegisterViewModel<FilesOverwriteQueryVM, FilesOverwriteQueryVM>();

            VMContainer.RegisterViewModel<AnotherProcessUseAPIVM, AnotherProcessUseAPIVM>();
            VMContainer.RegisterViewModel<FileExceedsQuotaDialogVM, FileExceedsQuotaDialogVM>();
            VMContainer.RegisterViewModel<OverwriteBlockingElementsInfoVM, OverwriteBlockingElementsInfoVM>();
            VMContainer.RegisterViewModel<RemoteContentWindowVM, RemoteContentWindowVM>();
            VMContainer.RegisterViewModel<AppVM, AppVM>();
            VMContainer.RegisterViewModel<ConnectionStateWatcherVM, ConnectionStateWatcherVM>();
            VMContainer.RegisterViewModel<OpenLogsLocalizationsVM, OpenLogsLocalizationsVM>();
            VMContainer.RegisterViewModel<YesNoVM, YesNoVM>();
            VMContainer.RegisterViewModel<TopShortcutsPanelVM, TopShortcutsPanelVM>();
            VMContainer.RegisterViewModel<MessagesVM, MessagesVM>();

            // This must follow the registrations because it resolves LoginWindowVM and
            // MainWindowVM from the container.
            RegisterLoginAndLogoutEvents();
            var loginVM = VMContainer.Resolve<LoginWindowVM>();
            // Setting the login view model as the main window view model means the client starts
            // on the login window.
            ClientActivator.MainWindowViewModel = loginVM;
        }

        private static void RegisterLoginAndLogoutEvents()
        {
            // Both handlers capture these resolved instances, so later events act on them and do
            // not resolve again.
            var loginVM = VMContainer.Resolve<LoginWindowVM>();
            var mainWindowVM = VMContainer.Resolve<MainWindowVM>();

            loginVM.LogedIn += (param0, param1) =>
                               {
                                   // AfterLoginVM.Open runs before the main window view model
                                   // switches to the main window.
                                   AfterLoginVM.Open();
                                   ClientActivator.MainWindowViewModel = mainWindowVM;
                               };

            // The connector is resolved once here and captured for every later logout.
            var connector = ViewContainer.Resolve<Views.Assemblers.General.WindowVMConnector>();
            loginVM.LogedOut += (param0, param1) =>
                                {
                                    // Order on logout: the main window view model goes back to the
                                    // login view model, other windows close, AppVM runs its
                                    // logout, and the login window reopens.
                                    ClientActivator.MainWindowViewModel = loginVM;
                                    connector.CloseWindows();
                                    VMContainer.Resolve<AppVM>().DoLogout();
                                    loginVM.Open();
                                };
        }
    }
}
