using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    /// <summary>
    /// Interaction logic for LoadCypherKeyModal.xaml
    /// </summary>
    public partial class LoadCypherKeyModal : Window
    {
        /// <summary>
        /// Only loads the markup; this window has no other logic.
        /// </summary>
        public LoadCypherKeyModal()
        {
            InitializeComponent();
        }
    }
}
