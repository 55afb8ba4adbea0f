/*
 * Connection settings panel whose Save button is enabled by any settings change or text edit. The
 * button is disabled again once the settings are saved.
 */
using System.Windows;
using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces.Settings
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsControl.xaml
    /// </summary>
    public partial class ConnectionSettingsControl : UserControl
    {
        private void SetButtonsAvailability(bool isEnabled)
        {
            // This guards against change events that fire while InitializeComponent is still
            // running, before SaveButton has been connected.
            if (this.SaveButton != null)
            {
                this.SaveButton.IsEnabled = isEnabled;
            }
        }

        public ConnectionSettingsControl()
        {
            this.InitializeComponent();
        }

        private void settingsSaved(object sender, RoutedEventArgs e)
        {
            this.SetButtonsAvailability(false);
        }

        private void settingsChanged1(object sender, RoutedEventArgs e)
        {
            this.SetButtonsAvailability(true);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetButtonsAvailability(true);
        }
    }
}
