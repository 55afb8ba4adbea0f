using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Shows where the packed logs are when a report could not be sent (OpenLogsLocalizationsVM).
    /// </summary>
    public partial class OpenLogsLocalizationsDialog : Window
    {
        public OpenLogsLocalizationsDialog()
        {
            InitializeComponent();
        }
    }
}
