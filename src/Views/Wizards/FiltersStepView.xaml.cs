/*
 * User control that only loads its XAML when constructed.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class FiltersStepView : UserControl
    {
        public FiltersStepView()
        {
            InitializeComponent();
        }
    }
}
