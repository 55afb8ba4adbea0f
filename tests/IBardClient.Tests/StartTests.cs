/*
 * Checks that what ModelContainer registered before SetToAfterLoginMode survives
 * ClearAfterLoginData, while what was registered after it is dropped and the mode stays
 * AfterLogin.
 */
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Infrastructure.Helpers;
using Xunit;

namespace IBardClient.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Empty types used only as registration keys, one registered before the mode switch and
        /// one after.
        /// </summary>
        private class RootThing
        {
        }

        private class SessionThing
        {
        }

        [Fact]
        public void ClearAfterLoginDataDropsTheSessionRegistrationsAndKeepsTheRoots()
        {
            var controller = new ContainerController();
            ModelContainer.Init(controller);
            ModelContainer.RegisterInstance(new RootThing());
            controller.SetToAfterLoginMode();
            var session = new SessionThing();
            ModelContainer.RegisterInstance(session);
            Assert.Same(session, ModelContainer.Resolve<SessionThing>());

            controller.ClearAfterLoginData();

            Assert.True(ModelContainer.Instance.Contains<RootThing>());
            Assert.False(ModelContainer.Instance.Contains<SessionThing>());
            Assert.Equal(ContainerMode.AfterLogin, controller.Mode);
        }
    }
}
