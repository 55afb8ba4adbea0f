using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Offers to install a downloaded new version (NewVersionVM).
    /// </summary>
    public partial class NewVersionInfoDialog : Window
    {
        public NewVersionInfoDialog()
        {
            InitializeComponent();
        }
    }
}
