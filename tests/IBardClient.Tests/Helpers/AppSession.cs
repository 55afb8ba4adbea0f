using System;
using System.IO;
using System.Threading;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.General;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;
using ServiceClientCommon;
using StandInService;
using Utils.Helpers;
using Xunit;

namespace IBardClient.Tests.Helpers
{
    /// <summary>
    /// A logged-in client over a stand-in service of its own (in this process, no remoting): the
    /// containers hold what PreInitService, InitService and AfterLoginService register, so the
    /// client's services and view models can be opened and resolved as the program does.
    /// </summary>
    public class AppSession : IDisposable
    {
        public AppSession(string login = "demo@example.com", string password = "demo", ServiceData data = null)
        {
            Administrator = new ServiceAdministrator(data ?? ServiceData.Load(ServiceFixture.DataFile),
                Path.Combine(Path.GetTempPath(), "iBard-service-tests"));
            Controller = new ContainerController();
            ModelContainer.Init(Controller);
            VMContainer.Init(Controller);
            ViewContainer.Init(Controller);
            Gui = new FakeGui();
            ModelContainer.RegisterInstance<IServiceAdministrator>(Administrator);
            ModelContainer.RegisterInstance<IGuiProvider>(Gui.Provider);

            Controller.SetToAfterLoginMode();
            Facade = Administrator.Logon(new PlainAuthCredentials(login, WindowsPrincipalHelper.UserSid, password.ToCharArray()), null, false);
            Facade.RegisterProvider(Gui.Provider);
            ModelContainer.RegisterInstance<IServiceFacade>(Facade);
            ModelContainer.RegisterInstance<IScheduler>(Facade.ScheduleFacade);
        }

        public ContainerController Controller { get; private set; }
        public ServiceAdministrator Administrator { get; private set; }
        public ServiceFacade Facade { get; private set; }
        public FakeGui Gui { get; private set; }

        public Account Account
        {
            get { return Facade.Account; }
        }

        /// <summary>Registers and opens a client service as AfterLoginService does.</summary>
        public T Open<T>() where T : IServiceBase, new()
        {
            return ModelContainer.RegisterAndOpenService<T, T>();
        }

        /// <summary>Waits until the condition holds; the test fails once the time given has passed.</summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            for (int waited = 0; !condition(); waited += 20)
            {
                Assert.True(waited < milliseconds, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>The GUI leaves the service as the client's logout does.</summary>
        public void Dispose()
        {
            Facade.UnRegisterProvider(Gui.Provider);
        }
    }
}
