/*
 * Builds a WPF window from its XAML markup and adds no logic.
 */
using System.Windows;

namespace iBardWpfClient.Views.Wizards
{
    public partial class WizardWindow : Window
    {
        public WizardWindow()
        {
            InitializeComponent();
        }
    }
}
