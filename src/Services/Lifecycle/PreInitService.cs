/*
 * Runs the client's startup sequence. Start first looks for the single-instance mutex; if another
 * client holds it, Start asks that client over .NET Remoting to show its window or close, then
 * exits. Otherwise it takes the mutex, registers remoting channels and the GuiProvider and
 * ClientAPI singletons, and signals a named readiness event. It then waits for a second named
 * event before fetching an IServiceAdministrator proxy, whose paths are applied and which is
 * registered in ModelContainer. Any failure in this sequence shows an error and ends the process.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security.Permissions;
using IBard.Remote.Common;
using IBardCommon;
using IBardCoreStructure.HighLevelLogic;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using ServiceClientCommon;
using ServiceClientCommon.API;
using Utils;

namespace iBardWpfClient.Services.Lifecycle
{
    public class PreInitService
    {
        /// <summary>
        /// Named event set at the very end of SetupRemoting, after every channel and well-known
        /// type is registered, so processes waiting on it never see a partial remoting setup.
        /// </summary>
        private static readonly System.Threading.EventWaitHandle RemotingReadinessEvent = RemotingEventCreator.CreateCommonEvent("Global\\1IB24GuiRemotingReady1");
        private const string SingleInstanceMutexName = "1IBardClient1";

        /// <summary>
        /// When true, a launch with no running instance exits at once, and a launch that finds a
        /// running instance sends it CloseApp instead of ShowWindow.
        /// </summary>
        public static bool ShutdownIfPossible
        {
            get;
            set;
        }


        /// <summary>
        /// Kept in a static field so the owned mutex stays open for the life of the process, where
        /// later launches find it by name in DoSecondInstanceTasks.
        /// </summary>
        private static System.Threading.Mutex _mutex;
        private IBardService.MainLogic _serviceLogic;

        private static IChannelConfigurator _channelConfigurator;

        public void Start()
        {
            IBardChannelConfigurator.ConfigureLifetimeServices();

            // Set only after every step succeeds; the finally block exits the process whenever it
            // is still false, including after a catch block has shown its error.
            bool appStarted = false;
            try
            {
                if (DoSecondInstanceTasks())
                {
                    //there is another instance running, a command was sent to it
                    Environment.Exit(0);
                }
                else if (ShutdownIfPossible)
                {
                    Environment.Exit(0);
                }
                else
                {
                    bool mutexCreated;
                    // Requested as initially owned; mutexCreated is false if another process
                    // created the same name after DoSecondInstanceTasks looked, and then this
                    // launch closes its handle and exits.
                    _mutex = new System.Threading.Mutex(true, SingleInstanceMutexName, out mutexCreated);
                    if (!mutexCreated)
                    {
                        _mutex.Close();
                        Logger.WriteText("No mutex is created. Application exit.");
                        Environment.Exit(0);
                    }
                }

                bool shouldStartAsOneProcess = false;

                if (!shouldStartAsOneProcess)
                {
                    SetupRemoting();
                }

                InitServiceAdministrator(shouldStartAsOneProcess);

                appStarted = true;
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                // Only this handler checks Logger.IsInitialized before logging, and it reports
                // through MessageBoxHelper instead of ShowError.
                if (Logger.IsInitialized) Logger.WriteException(ex);
                iBardWpfClient.ViewModels.Helpers.MessageBoxHelper.ShowError(ex);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                Logger.WriteException(re);
                ShowError(re);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                ShowError(ex);
            }
            finally
            {
                if (!appStarted)
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// In one-process mode MainLogic is started here and its default administrator is used;
        /// otherwise the administrator is a remoting proxy. Paths are applied before the instance
        /// is registered in ModelContainer.
        /// </summary>
        private void InitServiceAdministrator(bool shoudStartAsOneProcess)
        {
            IServiceAdministrator serviceAdministrator;
            if (shoudStartAsOneProcess)
            {
                _serviceLogic = new IBardService.MainLogic(false);
                _serviceLogic.Start();
                serviceAdministrator = IBardService.IBardServiceAdministratorProvider.DefaultServiceAdministrator;
            }
            else
            {
                serviceAdministrator = GetServiceAdministrator(_channelConfigurator);
            }
            SetupEnvironmentPaths(serviceAdministrator);
            ModelContainer.RegisterInstance(serviceAdministrator);
        }

        private void SetupEnvironmentPaths(IServiceAdministrator serviceAdministrator)
        {
            IBardCore.CoreSettings.UserDataDirectory = serviceAdministrator.UserDataDirectory;
            IBardCore.CoreSettings.TempDir = serviceAdministrator.TempDirectory;
            // Changes the working directory of the whole process, so relative paths resolved
            // afterwards start from the administrator's current-user directory.
            Environment.CurrentDirectory = serviceAdministrator.CurrrentUserDirectory;
        }

        /// <summary>
        /// Returns true when the named mutex already exists, meaning another client runs;
        /// OpenExisting throws when it does not, and any exception here yields false.
        /// </summary>
        private static bool DoSecondInstanceTasks()
        {
            try
            {
                using (System.Threading.Mutex.OpenExisting(SingleInstanceMutexName))
                {
                    try
                    {
                        // A failure to reach the running instance is swallowed; the method still
                        // returns true, so Start exits without starting a second client.
                        SendMessageToGUI(ShutdownIfPossible ? CliMessageType.CloseApp : CliMessageType.ShowWindow);
                    }
                    catch
                    {
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void ShowError(Exception re)
        {
            string message = re.Message;
            System.Windows.MessageBox.Show(message, AppService.GetWindowTitle(Language.Resource.UW_Error));
        }

        private static void SendMessageToGUI(CliMessageType type)
        {
            var channelConfigurator = IBardChannelConfigurator.GetCurrentConfigurator(0);
            var channel = channelConfigurator.ConfigureClientChannel();
            ChannelServices.RegisterChannel(channel, false);

            // Targets ClientAPI under the fixed value 19090, the same value SetupRemoting uses for
            // the api server channel that hosts ClientActivator.
            var address = channelConfigurator.GetChannelUri(19090);
            var clientActivator = (IClientActivator)Activator.GetObject(typeof (IClientActivator), address + "/ClientAPI");
            ((MarshalByRefObject)clientActivator).InitializeLifetimeService();

            switch (type)
            {
                case CliMessageType.ShowWindow:
                    clientActivator.ShowMainWindow();
                    break;
                case CliMessageType.CloseApp:
                    clientActivator.Shutdown();
                    break;
            }
        }

        /// <summary>
        /// HostAddress must be assigned before GuiServiceProvider is registered.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand)]
        private static void SetupRemoting()
        {
            int guiPort = IBardChannelConfigurator.GenerateGuiPort();
            _channelConfigurator = IBardChannelConfigurator.GetCurrentConfigurator(guiPort);

            var channel = _channelConfigurator.ConfigureServerChannel();
            ChannelServices.RegisterChannel(channel, false);

            var clientChannel = _channelConfigurator.ConfigureClientChannel();
            ChannelServices.RegisterChannel(clientChannel, false);

            var guiProviderUrl = _channelConfigurator.GetChannelUri(guiPort) + "/GuiProvider";
            GuiServiceProvider.HostAddress = guiProviderUrl;
            RemotingConfiguration.RegisterWellKnownServiceType(typeof (GuiServiceProvider), "GuiProvider", WellKnownObjectMode.Singleton);

            var apiChannelConfigurator = IBardChannelConfigurator.GetCurrentConfigurator(19090);
            var apiChannel = apiChannelConfigurator.ConfigureServerChannel("api");
            ChannelServices.RegisterChannel(apiChannel, false);

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ClientActivator), "ClientAPI", WellKnownObjectMode.Singleton);

            RemotingReadinessEvent.Set();
        }

        private static IServiceAdministrator GetServiceAdministrator(IChannelConfigurator channelConfigurator)
        {
            System.Threading.EventWaitHandle remotingReadinessEvent = RemotingEventCreator.CreateCommonEvent("Global\\1IB24RemotingReady1");

            // Blocks up to five minutes for the second named event; on timeout the
            // RemotingException reaches Start's RemotingException handler, which shows its message
            // and exits.
            if (!remotingReadinessEvent.WaitOne(TimeSpan.FromMinutes(5)))
            {
                Logger.WriteText("Timeout while waiting for remoting.");
                throw new RemotingException(Language.Resource.ST_ServiceUnavabileError);
            }

            try
            {
                // Activator.GetObject only builds a proxy without contacting the server; the first
                // real call is the ServiceAdministrator read, so connection failures surface there
                // and are rewrapped with the resource message.
                var serviceUrl = channelConfigurator.GetChannelUri(9091);
                var serviceAdministratorExposer =
                    (IServiceAdministratorProvider)
                    Activator.GetObject(typeof(IServiceAdministratorProvider),
                    serviceUrl + "/ServiceAdministratorProvider");

                return serviceAdministratorExposer.ServiceAdministrator;
            }
            catch (RemotingException re)
            {
                Logger.WriteException(re);
                throw new RemotingException(Language.Resource.ST_ServiceUnavabileError, re);
            }
        }
    }
}
