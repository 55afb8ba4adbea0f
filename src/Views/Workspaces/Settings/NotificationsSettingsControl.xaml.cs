using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces.Settings
{
    /// <summary>
    /// Daily notifications settings page (NotificationsSettingsVM).
    /// </summary>
    public partial class NotificationsSettingsControl : UserControl
    {
        public NotificationsSettingsControl()
        {
            InitializeComponent();
        }
    }
}
