/*
 * Shows the logged-in user's name, taken from LoginService, and offers the same logout path as the
 * tray menu.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.Services.Lifecycle;
using iBardWpfClient.ViewModels.General;
using Unity;

namespace iBardWpfClient.ViewModels.Windows
{
    /// <summary>
    /// The logged-in user in the main window: the login and a way to log out.
    /// </summary>
    public class UserProfileVM : BaseViewModel
    {
        private LoginService _loginService;
        private ICommand _logoutCommand;

        [InjectionMethod]
        public void Inject(LoginService loginService)
        {
            _loginService = loginService;
        }

        public string UserName
        {
            // No field backs the name; each get reads LoginService, so a binding sees a new login
            // only after a change notification.
            get { return _loginService.LoggedUser; }
        }

        public ICommand LogoutCommand
        {
            get { return LazyInit(ref _logoutCommand, () => new RelayCommand(() => VMContainer.Resolve<LoginWindowVM>().Logout())); }
        }

        /// <summary>
        /// Raising the change on open makes the view read the name again, which can differ after
        /// another login.
        /// </summary>
        protected override void OnOpen()
        {
            RaisePropertyChanged(() => UserName);
        }
    }
}
