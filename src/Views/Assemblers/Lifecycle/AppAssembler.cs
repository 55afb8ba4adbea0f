using System.Windows;
using H.NotifyIcon;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.Views.Assemblers.General;
using Unity;
using WpfUtil.Helpers;

namespace iBardWpfClient.Views.Assemblers.Lifecycle
{
    /// <summary>
    /// The view side of AppVM: once AppVM closes (Exit), the windows and the tray icon are removed
    /// and the application ends.
    /// </summary>
    public class AppAssembler : BaseAssembler
    {
        private AppVM _appVM;

        [InjectionMethod]
        public void Inject(AppVM appVM)
        {
            _appVM = appVM;
        }

        public override void Assembly()
        {
            _appVM.Closed += (sender, args) => GUICommons.Invoke(ShutdownApplication);
        }

        private static void ShutdownApplication()
        {
            ViewContainer.Resolve<WindowVMConnector>().Dispose();
            ViewContainer.Resolve<TaskbarIcon>().Dispose();
            Application.Current.Shutdown();
        }
    }
}
