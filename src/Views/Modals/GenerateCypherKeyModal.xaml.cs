using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    /// <summary>
    /// Interaction logic for GenerateCypherKeyModal.xaml
    /// </summary>
    public partial class GenerateCypherKeyModal : Window
    {
        /// <summary>
        /// Only loads the markup; this window has no other logic.
        /// </summary>
        public GenerateCypherKeyModal()
        {
            InitializeComponent();
        }
    }
}
