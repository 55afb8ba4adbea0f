using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DownloadNewVersionDialog.xaml
    /// </summary>
    public partial class DownloadNewVersionDialog : Window
    {
        /// <summary>
        /// Behaviour lives in the XAML; this only loads it.
        /// </summary>
        public DownloadNewVersionDialog()
        {
            InitializeComponent();
        }
    }
}
