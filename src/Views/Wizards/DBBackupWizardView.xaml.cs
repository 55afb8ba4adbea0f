/*
 * User control code-behind: the constructor loads the XAML and nothing else.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class DBBackupWizardView : UserControl
    {
        public DBBackupWizardView()
        {
            InitializeComponent();
        }
    }
}
