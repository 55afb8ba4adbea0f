using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    public partial class OverwriteBlockingElementsInfoDialog : Window
    {
        public OverwriteBlockingElementsInfoDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dialog is shown without waiting, so closing the window is what closes its view model.
        /// </summary>
        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
