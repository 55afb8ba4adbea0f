/*
 * Sets up the client's service container at start-up. It registers the WPF GUI provider on the UI
 * thread, registers or opens the base services, and hooks the login service so that each
 * successful login opens the post-login services.
 */
using IBardCoreStructure.HighLevelLogic.GUI;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using System;
using System.Windows;
using System.Windows.Threading;

namespace iBardWpfClient.Services.Lifecycle
{
    public class InitService
    {
        private LoginService _loginService;

        #region [public] Methods

        public void Open()
        {
            // Dispatcher.Invoke runs the lambda synchronously on the application's UI thread, so
            // Dispatcher.CurrentDispatcher inside it is the UI dispatcher, not the dispatcher of
            // the thread that called Open.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                                                                 {
                                                                     IGuiProvider newProvider =
                                                                         new WpfGuiProvider(Dispatcher.CurrentDispatcher);
                                                                     // Registered before LoginService, whose Inject
                                                                     // method takes an IGuiProvider.
                                                                     ModelContainer.RegisterInstance(newProvider);
                                                                 }));
            ModelContainer.RegisterService<AppService>();
            ModelContainer.RegisterAndOpenService<AutoUpdaterService>();
            ModelContainer.RegisterAndOpenService<LinksService>();
            ModelContainer.RegisterAndOpenService<ErrorCollectingService>();
            ModelContainer.RegisterAndOpenService<DummyReportingService>();

            // One DeviceChangeService instance is registered under both the notification interface
            // and the receiver interface, so both resolve to the same object.
            var deviceService = ModelContainer.RegisterService<IDeviceChangeNotificationService, DeviceChangeService>();
            ModelContainer.RegisterInstance<IDeviceChangeReciverService>(deviceService);

            _loginService = ModelContainer.RegisterService<LoginService>();
            ModelContainer.RegisterService<RemoteActionsService>();

            // inicjalizacja powiązań dotyczących zakończenia logowania
            RegisterEvents();
        }

        #endregion

        private void RegisterEvents()
        {
            // Runs on every successful login, not only the first, and each time opens a new
            // AfterLoginService.
            _loginService.LogingSuccessful += (param0, param1) => new AfterLoginService().Open();
        }
    }
}
