/*
 * Loads this wizard step's XAML markup in the constructor and adds no logic.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class SmbBackupLocationStepView : UserControl
    {
        public SmbBackupLocationStepView()
        {
            InitializeComponent();
        }
    }
}
