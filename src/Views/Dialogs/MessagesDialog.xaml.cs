using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Shows a message that the service has for the user (MessagesVM).
    /// </summary>
    public partial class MessagesDialog : Window
    {
        public MessagesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window is shown without waiting, so closing it is what closes its view model.
        /// </summary>
        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
