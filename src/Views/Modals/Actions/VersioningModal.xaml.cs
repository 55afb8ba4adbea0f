using System.Windows;

namespace iBardWpfClient.Views.Modals.Actions
{
    /// <summary>
    /// Interaction logic for VersioningModal.xaml: the previous versions of a remote file.
    /// </summary>
    public partial class VersioningModal : Window
    {
        public VersioningModal()
        {
            InitializeComponent();
        }
    }
}
