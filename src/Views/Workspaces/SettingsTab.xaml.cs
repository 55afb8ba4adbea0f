using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces
{
    /// <summary>
    /// The settings workspace (SettingsVM): one page per settings view model.
    /// </summary>
    public partial class SettingsTab : UserControl
    {
        public SettingsTab()
        {
            InitializeComponent();
        }
    }
}
