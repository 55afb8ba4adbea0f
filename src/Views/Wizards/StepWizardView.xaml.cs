/*
 * Builds a user control from its XAML markup and adds nothing else.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class StepWizardView : UserControl
    {
        public StepWizardView()
        {
            InitializeComponent();
        }
    }
}
