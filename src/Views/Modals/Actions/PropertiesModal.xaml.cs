/*
 * Window code-behind with no logic past loading its XAML.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals.Actions
{
    public partial class PropertiesModal : Window
    {
        public PropertiesModal()
        {
            InitializeComponent();
        }
    }
}
