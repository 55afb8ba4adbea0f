using System.Windows;

namespace iBardWpfClient.Views.Modals.Actions
{
    /// <summary>
    /// Interaction logic for FilePermissionsModal.xaml: the owner and the groups' privileges of a
    /// remote element.
    /// </summary>
    public partial class FilePermissionsModal : Window
    {
        public FilePermissionsModal()
        {
            InitializeComponent();
        }
    }
}
