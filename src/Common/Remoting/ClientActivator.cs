using System;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Windows;
using WpfUtil.Helpers;

namespace iBardWpfClient.Common.Remoting
{
    /// <summary>
    /// What a second launch of the client may ask the running one.
    /// </summary>
    public interface IClientActivator
    {
        void ShowMainWindow();

        void Shutdown();
    }

    /// <summary>
    /// Served by the running client as the well-known singleton "ClientAPI" (PreInitService), so a
    /// second launch shows this instance's window or closes it instead of starting again.
    /// </summary>
    public class ClientActivator : MarshalByRefObject, IClientActivator
    {
        /// <summary>
        /// The window that a second launch brings up: the login window until a login succeeds,
        /// then the main window (InitVM switches it).
        /// </summary>
        public static WindowViewModel MainWindowViewModel { get; set; }

        public void ShowMainWindow()
        {
            WindowViewModel viewModel = MainWindowViewModel;
            if (viewModel != null)
            {
                GUICommons.Invoke(() =>
                {
                    viewModel.Open();
                    // The main window opens with its status panel and default tab, as the tray icon
                    // opens it.
                    var mainWindowVM = viewModel as MainWindowVM;
                    if (mainWindowVM != null)
                        mainWindowVM.SwitchToDefaultTab();
                });
            }
        }

        public void Shutdown()
        {
            GUICommons.Invoke(() => VMContainer.Resolve<AppVM>().Exit());
        }
    }
}
