/*
 * Builds a workspace tab from its XAML markup and adds nothing else.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Workspaces
{
    public partial class FilesBackupTab : UserControl
    {
        public FilesBackupTab()
        {
            InitializeComponent();
        }
    }
}
