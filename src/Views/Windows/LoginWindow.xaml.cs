/*
 * Login window code-behind. It clears the view model's selected saved profile whenever the user
 * edits the logon or password input. It marks saved-credential buttons as focused while the mouse
 * is over them, and it moves focus to the password box when that box becomes enabled. The
 * DataContext must be a LoginWindowVM and each credential button's DataContext a
 * SavedCredentialsVM, or the casts throw.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using iBardWpfClient.Helpers;
using iBardWpfClient.ViewModels.Items;
using iBardWpfClient.ViewModels.Windows;

namespace iBardWpfClient.Views.Windows
{
    public partial class LoginWindow
    {
        #region Constructor

        public LoginWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Overrides
        private void ResetSelectedProfile()
        {
            ((LoginWindowVM)DataContext).ResetSelectedProfile();
        }

        /// <summary>
        /// Tab and Return leave the selection intact, so moving on to the password or confirming
        /// does not drop the chosen profile.
        /// </summary>
        private void LogOn_KeyDown(object sender, KeyEventArgs e)
        {
            //Wcześniej był problem z szybkim przejściem do hasła i wyboru logowania Windowsowego.
            //Możliwe, że przy złym wyborze ślad po hasłowym, zostanie? Nie robimy Reset();
            if (e.Key != Key.Tab && e.Key != Key.Return)
                ResetSelectedProfile();
        }
        /// <summary>
        /// Back and Delete are caught in the tunnelling preview phase, before the focused control
        /// handles them.
        /// </summary>
        private void LogOn_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
                this.ResetSelectedProfile();
        }
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            ((SavedCredentialsVM)(sender as FrameworkElement).DataContext).HasFocus = true;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            ((SavedCredentialsVM)(sender as FrameworkElement).DataContext).HasFocus = false;
        }

        private void OnPasswordBoxIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // Only a change from disabled to enabled focuses the box and selects its text, so
            // typing replaces any existing password.
            if (!oldValue)
            {
                if (newValue)
                {
                    PasswordBox.Focus();
                    PasswordBox.SelectAll();
                }
            }
        }

        private void PasswordBox_OnPasswordChanged(object sender, KeyEventArgs e)
        {
            this.ResetSelectedProfile();
        }

        /// <summary>
        /// The create-account and password-recovery links open in the browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            ProcessHelper.OpenBrowser(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
        #endregion
    }
}
