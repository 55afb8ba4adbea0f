/*
 * End-to-end tests of the WPF client's shell, run against a service hosted in the same process.
 * GuiRemoting sets up .NET remoting once per process and re-registers its channels when they have
 * been removed. ShellClient re-initialises the static containers for each test and wires the
 * services and view models that the startup code would. The tests drive the login window, context
 * menu, transfer status and GUI provider, then poll with AppSession.WaitFor for asynchronous
 * results. All tests share the "Service" collection, so xUnit runs them one at a time over the
 * process-wide containers and channels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using IBardClient.Tests.Helpers;
using IBardCommon;
using IBardCommon.Paths;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using iBardWpfClient.Common.Commands;
using iBardWpfClient.Common.Remoting;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Infrastructure.Helpers;
using iBardWpfClient.Services;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.Dialogs;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Lifecycle;
using iBardWpfClient.ViewModels.Lifecycle.Transfers;
using iBardWpfClient.ViewModels.Modals;
using iBardWpfClient.ViewModels.Taskbar.ContextMenu;
using iBardWpfClient.ViewModels.Taskbar.Icon;
using iBardWpfClient.ViewModels.Windows;
using ServiceClientCommon;
using StandInService;
using Utils.Helpers;
using Xunit;

namespace IBardClient.Tests
{
    /// <summary>
    /// The GUI's remoting as PreInitService.Start sets it up, once per process: the service's
    /// administrator over port 9091, the GUI served on a port of its own and ClientAPI on 19090.
    /// </summary>
    public static class GuiRemoting
    {
        /// <summary>
        /// Null until the first Start in this process; afterwards it is both the cached result and
        /// the flag that remoting has been set up.
        /// </summary>
        private static IServiceAdministrator _administrator;

        public static IServiceAdministrator Start(ServiceFixture service)
        {
            if (_administrator == null)
            {
                // The fixture's service is served before PreInitService starts, so the
                // administrator it resolves below is reachable.
                service.Serve();
                // Start may move the working directory; it is put back at the end of this block so
                // later tests resolve paths as before.
                string directory = Environment.CurrentDirectory;
                // Start registers into ModelContainer and the next lines resolve from it, so the
                // container gets a fresh controller first.
                ModelContainer.Init(new ContainerController());
                new PreInitService().Start();
                _administrator = ModelContainer.Resolve<IServiceAdministrator>();
                Environment.CurrentDirectory = directory;
            }
            else if (!ChannelServices.RegisteredChannels.Any(channel => channel.ChannelName.StartsWith("api")))
            {
                // The command line's tests unregister every channel of the process: the service is
                // served again, the GUI's objects stay registered and their channels open again.
                service.Serve();
                // The GUI port is read back from the host address set up at first start, so the
                // channel reopens on the same port the served objects were published on.
                int guiPort = new Uri(GuiServiceProvider.HostAddress).Port;
                // The false second argument is RegisterChannel's ensureSecurity flag.
                ChannelServices.RegisterChannel(IBardChannelConfigurator.GetCurrentConfigurator(guiPort).ConfigureServerChannel(), false);
                ChannelServices.RegisterChannel(IBardChannelConfigurator.GetCurrentConfigurator(19090).ConfigureServerChannel("api"), false);
            }
            // The same administrator proxy is returned on every call, including after the channels
            // have been re-registered.
            return _administrator;
        }
    }

    /// <summary>
    /// A client before login over a stand-in service of its own (in this process), joined as
    /// PreInitService, InitService, InitVM and AppInitializer.SetupAppEvents join it, without their
    /// WPF parts. The GUI is the WpfGuiProvider, or a FakeGui where the test answers for the user.
    /// </summary>
    public class ShellClient
    {
        /// <summary>
        /// Each construction replaces the static containers, so nothing registered by an earlier
        /// test's client stays resolvable. Order matters: containers, administrator, GUI provider,
        /// services, view models, then the after-login mode switch and finally the login window.
        /// </summary>
        public ShellClient(bool fakeGui = false, ServiceData data = null)
        {
            // With no data given, the fixture's data file is loaded afresh, so each client starts
            // from the same accounts and profiles; all clients share one temp directory.
            Service = new ServiceAdministrator(data ?? ServiceData.Load(ServiceFixture.DataFile), Path.Combine(Path.GetTempPath(), "iBard-service-tests"));
            // One controller backs all three containers, so SetToAfterLoginMode and
            // ClearAfterLoginData act on models, view models and views together.
            Controller = new ContainerController();
            ModelContainer.Init(Controller);
            VMContainer.Init(Controller);
            ViewContainer.Init(Controller);
            ModelContainer.RegisterInstance<IServiceAdministrator>(Service);
            ModelContainer.RegisterAndOpenService<AppStartupMonitoringService>();

            // The fake is always created, but it only answers for the user when fakeGui is true.
            Fake = new FakeGui();
            // Dispatcher.CurrentDispatcher is the dispatcher of the thread that constructs the
            // client, that is, the test's thread.
            Gui = fakeGui ? Fake.Provider : new WpfGuiProvider(Dispatcher.CurrentDispatcher);
            ModelContainer.RegisterInstance(Gui);
            ModelContainer.RegisterAndOpenService<LinksService>();
            ModelContainer.RegisterAndOpenService<ErrorCollectingService>();
            // Unlike the services above, LoginService is registered here without being opened.
            LoginService = ModelContainer.RegisterService<LoginService>();

            VMContainer.RegisterViewModel<SplashWindowVM, SplashWindowVM>();
            // Under Mono the container can't build up the tray icon's view model (its Visibility is
            // a WPF type); it is left out of the login's events too: at login it opens its popup
            // over StatusService, which can't be built under Mono.
            var taskbarIcon = new TaskbarIconVM();
            // The instance is built by hand, so its registration step is raised here before it
            // goes into the container.
            taskbarIcon.RaiseRegister();
            VMContainer.RegisterInstance(taskbarIcon);
            VMContainer.RegisterViewModel<LoginWindowVM, LoginWindowVM>();
            VMContainer.RegisterViewModel<RemoteLogoutVM, RemoteLogoutVM>();
            VMContainer.RegisterViewModel<MessagesVM, MessagesVM>();
            VMContainer.RegisterViewModel<AppVM, AppVM>();
            // Switched after the pre-login view models are registered. The logout test shows the
            // login window surviving ClearAfterLoginData.
            Controller.SetToAfterLoginMode();
            // Resolved last, so the window sees every registration made above.
            LoginWindow = VMContainer.Resolve<LoginWindowVM>();
        }

        public ServiceAdministrator Service { get; private set; }
        public ContainerController Controller { get; private set; }
        public FakeGui Fake { get; private set; }
        public IGuiProvider Gui { get; private set; }
        public LoginService LoginService { get; private set; }
        public LoginWindowVM LoginWindow { get; private set; }

        public ServiceFacade Facade
        {
            // Maps the logged-in login to its account's profile hash, then to the service's
            // logged-user object. It is cast to ServiceFacade to reach HasGui and Gui, and is only
            // meaningful once LoginService reports a logged user.
            get { return (ServiceFacade)Service.FindLoggedUser(Service.Data.FindAccount(LoginService.LoggedUser).ProfileHash); }
        }

        /// <summary>Types the login and password into the open login window, validated as its bindings validate them.</summary>
        public void Type(string login, string password)
        {
            LoginWindow.UserName = login;
            LoginWindow.Password = password;
            // Both fields' validation is read, as the bindings would read it, so that HasError
            // reflects the typed values.
            string userNameError = LoginWindow["UserName"], passwordError = LoginWindow["Password"];
        }

        /// <summary>
        /// What the login button does once the fields are valid, after saving the proxy settings
        /// (ProxySettingsVM can't be built under Mono: it is injected with the main window's view model).
        /// </summary>
        public void TypeAndLogIn(string login, string password)
        {
            Type(login, password);
            // A field that is still invalid fails the test here, instead of leaving it waiting for
            // a login that was never sent.
            Assert.False(LoginWindow.HasError);
            LoginWindow.LogIn();
        }

        public void LogInAndWait(string login = "demo@example.com", string password = "demo")
        {
            // Opening comes first: with an auto-login profile, opening the window alone starts the
            // login.
            LoginWindow.Open();
            TypeAndLogIn(login, password);
            // The service answers asynchronously, so the state is polled rather than read once.
            AppSession.WaitFor(() => LoginService.LoginState == LoginState.Logged);
        }
    }

    /// <summary>
    /// Every test in the collection gets the same ServiceFixture instance.
    /// </summary>
    [Collection("Service")]
    public class ShellTests
    {
        private readonly ServiceFixture _service;

        public ShellTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// A fixed message whose HasMessage flag lets the test check that the view model receives
        /// this very object.
        /// </summary>
        private class UserMessage : IUserMessage
        {
            public bool HasMessage { get; set; }

            public override string ToString()
            {
                return "Your plan ends soon.";
            }
        }

        #region Session (A1-A11)

        [Fact]
        public void StartRegistersTheServiceAdministratorOverRemotingAndServesTheGui()
        {
            IServiceAdministrator administrator = GuiRemoting.Start(_service);

            // A matching UserDataDirectory shows that the remoting proxy reaches the fixture's own
            // service.
            Assert.Equal(_service.Administrator.UserDataDirectory, administrator.UserDataDirectory);
            var served = (IGuiServiceProvider)Activator.GetObject(typeof(IGuiServiceProvider), GuiServiceProvider.HostAddress);
            // No client has registered a GUI yet, so the served provider has none.
            Assert.Null(served.GuiProvider);
        }

        [Fact]
        public void SavedDefaultProfileLogsOnAtStartInsteadOfOpeningTheLoginWindow()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            // Single throws unless the fixture data holds exactly one saved profile; auto-login is
            // set before the window opens.
            client.Service.Data.Profiles.Single().AutoLoginGui = true;

            client.LoginWindow.Open();

            AppSession.WaitFor(() => client.LoginService.LoginState == LoginState.Logged);
            // Auto-login closes the window, or never leaves it open, once logged on.
            Assert.False(client.LoginWindow.IsOpened);
            Assert.Equal("demo@example.com", client.LoginService.LoggedUser);
            Assert.Equal(WindowsPrincipalHelper.Name, client.Facade.Gui.GetGuiUserName());
        }

        [Fact]
        public void TypedLoginLogsOnRegistersTheGuiAndSavesTheProfile()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            // With the profiles cleared, the profile found afterwards can only have been saved by
            // this login.
            client.Service.Data.Profiles.Clear();

            client.LogInAndWait();

            Assert.True(client.Facade.HasGui);
            Assert.Equal(WindowsPrincipalHelper.Name, client.Facade.Gui.GetGuiUserName());
            // Saved profiles are looked up by the Windows user's SID.
            Assert.Equal("demo@example.com", client.Service.ProfilesManager.GetProfiles(WindowsPrincipalHelper.UserSid).Single().Login);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServiceMessage()
        {
            var client = new ShellClient();
            client.LoginWindow.Open();

            client.TypeAndLogIn("demo@example.com", "wrong");

            // The refusal arrives asynchronously, so the test waits for the message before
            // checking the state.
            AppSession.WaitFor(() => !string.IsNullOrEmpty(client.LoginWindow.ErrorMessage));
            Assert.Equal(Language.Resource.NotCorrectLoginData, client.LoginWindow.ErrorMessage);
            Assert.Equal(LoginState.Unlogged, client.LoginService.LoginState);
            Assert.True(client.LoginWindow.EnableTyping);
        }

        [Fact]
        public void ExpiredClientIsRefusedAndOffersTheNewVersion()
        {
            // The "oldestAdmitted" value of 99.0 makes the service refuse this client's version at
            // login.
            var client = new ShellClient(data: ServiceFixture.DataWith(new XElement("update", new XAttribute("oldestAdmitted", "99.0"))));
            // As InitService and InitVM register the updater and its windows.
            ModelContainer.RegisterAndOpenService<iBardWpfClient.Services.AutoUpdaterService>();
            VMContainer.RegisterViewModel<NewVersionPanelVM, NewVersionPanelVM>();
            VMContainer.RegisterViewModel<DownloadNewVersionVM, DownloadNewVersionVM>();
            client.LoginWindow.Open();

            client.TypeAndLogIn("demo@example.com", "demo");

            AppSession.WaitFor(() => VMContainer.Resolve<DownloadNewVersionVM>().IsOpened);
            Assert.Equal(LoginState.Unlogged, client.LoginService.LoginState);
            // A refused login unlocks the fields again.
            Assert.True(client.LoginWindow.EnableTyping);
        }

        [Fact]
        public void EmptyLoginOrPasswordIsNotSent()
        {
            var client = new ShellClient();
            client.LoginWindow.Open();

            client.Type("demo@example.com", "");
            // With an empty password the login button is disabled; OKCommand is executed anyway to
            // check that it only reports the error.
            Assert.False(client.LoginWindow.EnableLogin);
            client.LoginWindow.OKCommand.Execute(null);
            Assert.Equal(Language.Resource.EmptyPassword, client.LoginWindow["Password"]);
            // An empty login is an error without a message of its own.
            client.Type("", "demo");
            // HasError is true here, yet the login indexer yields no message.
            Assert.True(client.LoginWindow.HasError);
            client.LoginWindow.OKCommand.Execute(null);

            // A login sent would have locked the window until the service answered.
            Assert.True(client.LoginWindow.EnableTyping);
        }

        [Fact]
        public void ChosenSavedProfileLogsOnWithThePasswordTheServiceKeeps()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            client.LoginWindow.Open();

            // The fixture's single saved profile is selected and no password is typed, so the
            // password can only come from the service.
            client.LoginWindow.SelectedProfile = client.LoginWindow.Profiles.Single();
            client.LoginWindow.LogIn();

            AppSession.WaitFor(() => client.LoginService.LoginState == LoginState.Logged);
            Assert.Equal("demo@example.com", client.LoginService.LoggedUser);
        }

        [Fact]
        public void RemovingASavedProfileAsksTheUserFirst()
        {
            var client = new ShellClient(fakeGui: true);
            client.LoginWindow.Open();
            // One action reused under both answers, so the only difference between the two calls
            // is the user's reply.
            Action remove = () => client.LoginWindow.Profiles.Single().RemoveProfile.Execute(null);

            // FakeGui looks its answers up by method name; No must leave the profile in place.
            client.Fake.Answers["ShowRemoveProfileConfirmation"] = YesNoDialogResult.No;
            remove();
            Assert.Single(client.LoginWindow.Profiles);

            client.Fake.Answers["ShowRemoveProfileConfirmation"] = YesNoDialogResult.Yes;
            remove();
            // CallsOf returns each call's arguments; the first argument of the last call is the
            // profile's login.
            Assert.Equal("demo@example.com", client.Fake.CallsOf("ShowRemoveProfileConfirmation").Last()[0]);
            Assert.Empty(client.LoginWindow.Profiles);
            // Removal also deletes the saved credentials, not just the list entry.
            Assert.Empty(client.LoginService.LoadSavedCredentials());
        }

        [Fact]
        public void SessionLimitOffersTheOtherComputersAndLogsOneOut()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            client.LoginWindow.Open();
            // Resolved before login, so the test holds the same instance that later receives the
            // computers.
            var remoteLogout = VMContainer.Resolve<RemoteLogoutVM>();

            // This account is already at its session limit in the fixture data.
            client.TypeAndLogIn("busy@example.com", "busy");

            // The list arrives asynchronously; a non-null, non-empty list means the offer has been
            // made.
            AppSession.WaitFor(() => remoteLogout.Computers != null && remoteLogout.Computers.Count > 0);
            ComputerDataVM laptop = remoteLogout.Computers.Single();
            Assert.Equal("LAPTOP", laptop.Name);
            laptop.LogoutCommand.Execute(null);
            AppSession.WaitFor(() => client.LoginService.LoginState == LoginState.Logged);
            // Logging the other computer out removes it from the account, which then lets this
            // login through.
            Assert.Empty(client.Service.Data.FindAccount("busy@example.com").OtherComputers);
        }

        [Fact]
        public void LogoutDropsTheSessionAndShowsTheLoginWindowAgain()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            var appVM = VMContainer.Resolve<AppVM>();
            // As AppInitializer.SetupAppEvents and InitVM join them (their WPF parts left out).
            appVM.Logout += (sender, args) =>
            {
                client.Controller.ClearAfterLoginData();
                VMContainer.Resolve<LoginWindowVM>().Open();
            };
            // The login window's logout event is routed to the app's logout, closing the loop that
            // the menu command starts.
            client.LoginWindow.LogedOut += (sender, args) => appVM.DoLogout();
            client.LogInAndWait();
            ServiceFacade facade = client.Facade;
            // Registered so the assertion after logout can show that ClearAfterLoginData removed
            // it.
            ModelContainer.RegisterInstance<IServiceFacade>(client.LoginService.ServiceFacade);
            client.LoginWindow.Close();
            var menu = VMContainer.Resolve<ContextMenuVM>();
            // Puts the menu into its logged-in state, so that logging out must switch it back.
            menu.ShowLogoutMenuItemAndHideLogin();

            menu.LogoutCommand.Execute(null);

            Assert.False(ModelContainer.Instance.Contains<IServiceFacade>());
            Assert.True(client.LoginWindow.IsOpened);
            Assert.True(menu.IsLoginVisible);
            // The service drops the GUI asynchronously, so this is polled while the earlier checks
            // hold at once.
            AppSession.WaitFor(() => !facade.HasGui);
            Assert.Equal(LoginState.NotLogged, client.LoginService.LoginState);
        }

        [Fact]
        public void ExitWhileLoggedInDropsTheGuiFirst()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            client.LogInAndWait();
            ServiceFacade facade = client.Facade;
            bool closed = false;
            // closed records whether the GUI was already gone when Closed was raised, which is how
            // the test proves the order.
            VMContainer.Resolve<AppVM>().Closed += (sender, args) => closed = !facade.HasGui;

            VMContainer.Resolve<ContextMenuVM>().ExitCommand.Execute(null);

            AppSession.WaitFor(() => closed);
        }

        [Fact]
        public void SecondLaunchShowsOrClosesTheRunningClient()
        {
            GuiRemoting.Start(_service);
            new ShellClient();
            var window = new WindowViewModel();
            // A static hook; it is reset at the end so later tests don't reach this window.
            ClientActivator.MainWindowViewModel = window;
            bool closed = false;
            VMContainer.Resolve<AppVM>().Closed += (sender, args) => closed = true;
            // A configurator for port 0 is used only to build the URI of the ClientAPI channel on
            // 19090.
            var configurator = IBardChannelConfigurator.GetCurrentConfigurator(0);
            var running = (IClientActivator)Activator.GetObject(typeof(IClientActivator), configurator.GetChannelUri(19090) + "/ClientAPI");

            running.ShowMainWindow();
            Assert.True(window.IsOpened);

            running.Shutdown();
            // Shutdown raises Closed before it returns; the flag is checked without waiting.
            Assert.True(closed);
            ClientActivator.MainWindowViewModel = null;
        }

        #endregion

        #region Status and transfers (F1, F2)

        /// <summary>The user downloads the Documents folder into a new local folder with the client's download command, on a thread of its own as the commands' pool runs it.</summary>
        private static Thread DownloadDocuments(AppSession session, FakeGui gui)
        {
            // A unique folder per call, given as the user's answer to where the download should
            // go.
            gui.Answers["GetPathToRestoreTo"] = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "iBard-transfers-" + Guid.NewGuid().ToString("N"))).FullName;
            ServiceFacade facade = session.Facade;
            var commands = new RemoteFileCommands(facade.TaskManagementFacade, facade.SynchronizationDatabase, facade.UserActionsFacade, facade.UserQueriesFacade, gui.Provider, parameter => null);
            // Run on its own thread because Execute blocks for the whole download; callers Join or
            // control it from the test's thread.
            var download = new Thread(() => commands[RemoteFileCommandTag.Download].Execute(new List<IBardVisualRemotePath> { IBardVisualRemotePath.Wrap("/demo@example.com/Documents") }, false));
            download.Start();
            return download;
        }

        /// <summary>The status of the session's downloads, as StatusService and StatusVM join it.</summary>
        private static TransferSessionStatusVM DownloadStatus(AppSession session)
        {
            // The status view model shows the facade's download session through a
            // TransferSessionService.
            var status = new TransferSessionStatusVM { UnderlyingSessionService = new TransferSessionService { UnderlyingSesssion = session.Facade.DownloadSession } };
            status.Open();
            return status;
        }

        [Fact]
        public void TransferFiguresComeFromTheServiceSession()
        {
            using (var session = new AppSession())
            {
                TransferSessionStatusVM status = DownloadStatus(session);
                Assert.False(status.IsInProgress);

                // The figures update only when FetchSessionParams is called, so it is called after
                // the download thread ends.
                DownloadDocuments(session, session.Gui).Join();
                status.UnderlyingSessionService.FetchSessionParams(null);

                // The fixture's Documents folder holds 15 bytes in one file, so one file completes
                // at 100.0 percent.
                Assert.Equal(15, status.TotalDataAmount);
                Assert.Equal(1, status.TransferredFilesCount);
                Assert.Equal(100.0, status.PercentageDataTransferred);
                Assert.False(status.IsInProgress);
            }
        }

        [Fact]
        public void TransferIsPausedResumedAndStopped()
        {
            using (var session = new AppSession())
            {
                // Two files that take ten seconds each at a download limit of 1 kB/s.
                session.Account.Root.GetOrCreateFolder("Documents").StoreFile("a.bin", new byte[10240], DateTime.Now);
                session.Account.Root.GetOrCreateFolder("Documents").StoreFile("b.bin", new byte[10240], DateTime.Now);
                session.Facade.ProfileConfiguration.DownloadLimit = 1;
                TransferSessionStatusVM status = DownloadStatus(session);
                // The session is paused before the download starts, and the test waits until the
                // pause has taken effect.
                status.PauseOrResumeCommand.Execute(null);
                AppSession.WaitFor(() => !status.IsDoingLongOperation);

                Thread download = DownloadDocuments(session, session.Gui);
                // The quick-download GUI being shown means the download has started and is held by
                // the pause.
                AppSession.WaitFor(() => session.Gui.CallsOf("ShowNewQuickDownloadGui").Any());
                // Paused, nothing moves however long the download waits.
                Thread.Sleep(300);
                status.UnderlyingSessionService.FetchSessionParams(null);
                Assert.True(status.IsInProgress && status.IsPaused);
                Assert.Equal(0, status.TransferredDataAmount);

                status.PauseOrResumeCommand.Execute(null);
                AppSession.WaitFor(() =>
                {
                    status.UnderlyingSessionService.FetchSessionParams(null);
                    // More than 15 bytes transferred means data beyond the 15-byte file has moved,
                    // so the stop lands mid-transfer.
                    return status.TransferredDataAmount > 15;
                });
                status.StopCommand.Execute(null);
                download.Join();
                status.UnderlyingSessionService.FetchSessionParams(null);

                Assert.False(status.IsInProgress || status.IsPaused);
                string local = Path.Combine((string)session.Gui.Answers["GetPathToRestoreTo"], "Documents");
                // Only the small file remains locally; the files being transferred at the stop are
                // not kept.
                Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(local).Select(Path.GetFileName));
            }
        }

        #endregion

        #region The service's calls into the GUI (J4, J9)

        [Fact]
        public void MessagesAndBlockingElementsAreShown()
        {
            var client = new ShellClient();
            VMContainer.RegisterViewModel<OverwriteBlockingElementsInfoVM, OverwriteBlockingElementsInfoVM>();
            OverwriteBlockingElementsInfoVM blocking = null;
            // MultipleVMs creates a view model per call; the handler captures the one created for
            // this call.
            VMContainer.Resolve<MultipleVMs<OverwriteBlockingElementsInfoVM>>().VMCreated += (sender, args) => blocking = args.ItemVm;
            var message = VMContainer.Resolve<MessagesVM>();

            client.Gui.ShowOverwriteBlockingElements(new[] { IBardCommon.Paths.IBardVisualRemotePath.Wrap("/demo@example.com/Documents/notes.txt") });
            client.Gui.ShowUserMessagesWindow(new UserMessage { HasMessage = true });

            // The blocking-elements window is open as soon as the call returns, while the message
            // window below has to be waited for.
            Assert.True(blocking.IsOpened);
            Assert.Equal("/demo@example.com/Documents/notes.txt", blocking.BlockingElements.Single());
            AppSession.WaitFor(() => message.IsOpened);
            Assert.True(message.UserMessage.HasMessage);
        }

        [Fact]
        public void ClosingTheLastOpenedWindowClosesTheLastOneShown()
        {
            var client = new ShellClient();
            VMContainer.RegisterViewModel<OverwriteBlockingElementsInfoVM, OverwriteBlockingElementsInfoVM>();
            var shown = new List<OverwriteBlockingElementsInfoVM>();
            var windows = VMContainer.Resolve<MultipleVMs<OverwriteBlockingElementsInfoVM>>();
            windows.VMCreated += (sender, args) => shown.Add(args.ItemVm);
            client.Gui.ShowOverwriteBlockingElements(new[] { IBardCommon.Paths.IBardVisualRemotePath.Wrap("/demo@example.com/Documents/notes.txt") });
            client.Gui.ShowOverwriteBlockingElements(new[] { IBardCommon.Paths.IBardVisualRemotePath.Wrap("/demo@example.com/Documents") });

            // Two windows were shown; closing the last one opened leaves the first open and one in
            // the collection.
            windows.CloseLastOpenedVM();

            Assert.True(shown[0].IsOpened);
            Assert.False(shown[1].IsOpened);
            Assert.Equal(1, windows.Count);
        }

        [Fact]
        public void RepeatedBackgroundErrorIsCountedAndNotShownAgain()
        {
            var client = new ShellClient();
            var errors = ModelContainer.Resolve<ErrorCollectingService>();

            // True means the error was shown; the identical second error returns false and only
            // raises the count to 2.
            Assert.True(errors.PostErrorMessage(new IOException("disk full"), client.Gui));
            Assert.False(errors.PostErrorMessage(new IOException("disk full"), client.Gui));

            Assert.Equal(2, errors.Errors.Single().RepeatCount);
        }

        [Fact]
        public void ServiceLogsTheGuiOutAndQueriesIt()
        {
            GuiRemoting.Start(_service);
            var client = new ShellClient();
            client.LogInAndWait();
            IGuiProvider gui = client.Facade.Gui;

            // The GUI matches the interactive context and its own user's SID, but not another SID.
            Assert.True(gui.MatchesContext(GuiProviderContext.InteractiveGui));
            Assert.True(gui.MatchesContext(new GuiProviderContext(WindowsPrincipalHelper.UserSid)));
            Assert.False(gui.MatchesContext(new GuiProviderContext("someone else")));
            // Logging the GUI out detaches it from the facade asynchronously, hence the wait.
            gui.LogoutGui();

            AppSession.WaitFor(() => !client.Facade.HasGui);
        }

        #endregion
    }
}
