/*
 * Security settings view; the constructor only loads the layout defined in XAML, and no other
 * behaviour is added in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using WpfUtil.Controls;
using iBardWpfClient.Infrastructure;

namespace iBardWpfClient.Views.Workspaces.Settings
{
    /// <summary>
    /// Interaction logic for SecuritySettingsControl.xaml
    /// </summary>
    public partial class SecuritySettingsControl : UserControl
    {
        public SecuritySettingsControl()
        {
            InitializeComponent();
        }
    }
}
