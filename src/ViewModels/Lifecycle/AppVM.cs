using System;
using System.Threading;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Windows;
using Unity;

namespace iBardWpfClient.ViewModels.Lifecycle
{
    /// <summary>
    /// The application as a whole: Open starts it with the login window (which logs in
    /// automatically when it can), DoLogout announces a logout, and Exit ends the session with the
    /// service and then closes; AppAssembler shuts the application down on Closed.
    /// </summary>
    public class AppVM : BaseViewModel
    {
        /// <summary>
        /// How long Exit waits for the service to drop this GUI before closing anyway.
        /// </summary>
        private static readonly TimeSpan LogoutTimeout = TimeSpan.FromSeconds(10);

        private LoginService _loginService;

        [InjectionMethod]
        public void Inject(LoginService loginService)
        {
            _loginService = loginService;
        }

        /// <summary>
        /// Raised by DoLogout, after the session's windows are closed; the handler drops the
        /// after-login registrations and shows the login window again.
        /// </summary>
        public event EventHandler<EventArgs> Logout;

        protected override void OnOpen()
        {
            VMContainer.Resolve<LoginWindowVM>().Open();
        }

        public void DoLogout()
        {
            var handler = Logout;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// While logged in, the service is first told to drop this GUI; Close follows once it has
        /// answered, or after the timeout, on a pool thread, so the caller never waits.
        /// </summary>
        public void Exit()
        {
            if (_loginService.LoginState != LoginState.Logged)
            {
                Close();
                return;
            }
            IAsyncResult logout = _loginService.LogoutAsync();
            ThreadPool.RegisterWaitForSingleObject(logout.AsyncWaitHandle, (state, timedOut) => Close(), null, LogoutTimeout, true);
        }
    }
}
