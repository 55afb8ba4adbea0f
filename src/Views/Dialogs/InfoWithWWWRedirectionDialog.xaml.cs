using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Interaction logic like NoticeDialog but with link with possibility of redirection to www
    /// </summary>
    public partial class InfoWithWWWRedirectionDialog : Window
    {
        public InfoWithWWWRedirectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal ShowDialog call returns false.
        /// </summary>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
