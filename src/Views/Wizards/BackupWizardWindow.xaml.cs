/*
 * Window code-behind: nothing beyond loading the XAML in the constructor.
 */
using System.Windows;

namespace iBardWpfClient.Views.Wizards
{
    public partial class BackupWizardWindow : Window
    {
        public BackupWizardWindow()
        {
            InitializeComponent();
        }
    }
}
