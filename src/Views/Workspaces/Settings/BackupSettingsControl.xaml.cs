/*
 * Builds the settings page from its XAML markup through InitializeComponent; the code-behind holds
 * no logic of its own.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces.Settings
{
    /// <summary>
    /// Backup settings page (BackupSettingsVM).
    /// </summary>
    public partial class BackupSettingsControl : UserControl
    {
        public BackupSettingsControl()
        {
            InitializeComponent();
        }
    }
}
