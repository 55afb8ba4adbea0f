/*
 * Loads the XAML markup of a wizard step control and adds nothing else.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class SchedulesStepView : UserControl
    {
        public SchedulesStepView()
        {
            InitializeComponent();
        }
    }
}
