/*
 * Drives client startup and login switching. Init hands one ContainerController to the model,
 * view-model and view containers, shows the splash window unless the program autostarts, and then
 * runs the service, view-model and view stages while reporting progress through
 * AppStartupMonitoringService. Run starts the WPF application. SetupAppEvents moves the containers
 * into after-login mode, and on each logout it drops that data and reopens the login window. Init
 * must run before the other members, because later steps resolve their objects from the containers
 * it sets up.
 */
using System;
using Unity;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Windows;
using iBardWpfClient.Views.Assemblers.General;
using iBardWpfClient.Views.Assemblers.Lifecycle;
using iBardWpfClient.Views.Helpers;
using iBardWpfClient.Views.Windows;

namespace iBardWpfClient.Infrastructure
{
    public class AppInitializer
    {
        private readonly App _app;
        private ContainerController _containerController;

        public AppInitializer()
        {
            // The WPF application object exists from construction, because PreInitAssembler
            // receives it during Init.
            _app = new App();
        }

        public void Init()
        {
            // The containers must exist before PreInit, which registers and resolves objects
            // through them.
            InitContainers();

            PreInit();
            // Services, then view models, then views are initialized, each stage after the one
            // before it.
            new InitService().Open();
            new InitVM().Open();
            new InitAssembler().Assembly();
        }

        public void Run()
        {
            _app.Run();
        }

        public void SetupAppEvents()
        {
            // The controller and WindowVMConnector switch to after-login mode before AppVM is
            // resolved and opened.
            SetToNormalMode();

            AppVM appVM = VMContainer.Instance.Resolve<AppVM>();
            // The handler stays attached, so every logout clears after-login data and resolves and
            // opens a login window again.
            appVM.Logout += (sender, args) =>
            {
                ClearAfterLoginData();
                LoginWindowVM loginWindowVM = VMContainer.Resolve<LoginWindowVM>();
                loginWindowVM.Open();
            };
            appVM.Open();
        }

        private void InitContainers()
        {
            _containerController = new ContainerController();

            ModelContainer.Init(_containerController);
            VMContainer.Init(_containerController);
            ViewContainer.Init(_containerController);
        }

        private void PreInit()
        {
            TranslationManagerHelper.Init();

            // The monitoring service and the splash view model are registered here, before
            // OpenSplash and the Resolve below need them.
            PreInitActions();
            OpenSplash();

            AppStartupMonitoringService startupMonitoringService = ModelContainer.Resolve<AppStartupMonitoringService>();
            StartService(startupMonitoringService);
            AssemblyApp(startupMonitoringService);
        }

        private void OpenSplash()
        {
            // An autostarted run skips the splash window.
            if (!Program.Autostart)
            {
                SplashWindowVM splashWindowVM = VMContainer.Instance.Resolve<SplashWindowVM>();
                splashWindowVM.Open();
            }
        }

        private void StartService(AppStartupMonitoringService startupMonitoringService)
        {
            // The status is set before each stage, so the monitor shows which phase is running.
            startupMonitoringService.InitializationStatus = InitializationStatus.ServiceInitialization;
            PreInitService serviceInit = new PreInitService();
            serviceInit.Start();
        }

        private void AssemblyApp(AppStartupMonitoringService startupMonitoringService)
        {
            startupMonitoringService.InitializationStatus = InitializationStatus.WpfInitialization;

            PreInitAssembler viewInit = new PreInitAssembler(_app);
            viewInit.Assembly();
        }

        private void PreInitActions()
        {
            ModelContainer.RegisterAndOpenService<AppStartupMonitoringService, AppStartupMonitoringService>();
            VMContainer.RegisterViewModel<MessageBoxVM, MessageBoxVM>();
            VMContainer.RegisterViewModel<SplashWindowVM, SplashWindowVM>();
            ViewContainer.AssemblyWindowAndVM<SplashWindow, SplashWindowVM>(null, true);
        }

        private void ClearAfterLoginData()
        {
            // Disposes the after-login child container and makes a fresh one, then clears the
            // connector's matching data.
            _containerController.ClearAfterLoginData();
            WindowVMConnector windowVMConnector = ModelContainer.Resolve<WindowVMConnector>();
            windowVMConnector.ClearAfterLoginData();
        }

        private void SetToNormalMode()
        {
            _containerController.SetToAfterLoginMode();
            WindowVMConnector windowVMConnector = ModelContainer.Resolve<WindowVMConnector>();
            windowVMConnector.SetToAfterLoginMode();
        }

        public event EventHandler<EventArgs> RestartRequest
        {
            // Each add or remove resolves AutoUpdaterService anew, so it must already be
            // registered when a handler is attached or detached.
            add { ModelContainer.Resolve<AutoUpdaterService>().RestartRequest += value; }
            remove { ModelContainer.Resolve<AutoUpdaterService>().RestartRequest -= value; }
        }

        public event EventHandler<EventArgs> CancelRestart
        {
            add { ModelContainer.Resolve<AutoUpdaterService>().CancelRestart += value; }
            remove { ModelContainer.Resolve<AutoUpdaterService>().CancelRestart -= value; }
        }
    }
}
