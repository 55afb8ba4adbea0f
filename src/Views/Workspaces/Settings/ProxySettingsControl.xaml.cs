/*
 * Proxy settings view; the constructor only loads the XAML layout and adds no logic in code.
 */
using System.Windows;
using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces.Settings
{
    /// <summary>
    /// Interaction logic for ProxySettingsControl.xaml
    /// </summary>
    public partial class ProxySettingsControl : UserControl
    {
        public ProxySettingsControl()
        {
            InitializeComponent();
        }
    }
}
