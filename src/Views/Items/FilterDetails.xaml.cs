using System.Windows.Controls;

namespace iBardWpfClient.Views.Items
{
    /// <summary>
    /// Interaction logic for FilterDetails.xaml
    /// </summary>
    public partial class FilterDetails : UserControl
    {
        /// <summary>
        /// Only loads the markup; this class holds no other logic.
        /// </summary>
        public FilterDetails()
        {
            this.InitializeComponent();
        }
    }
}
