/*
 * Plain window: the constructor loads the XAML and nothing more happens.
 */
using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    public partial class FilesOverwriteQueryDialog : Window
    {
        public FilesOverwriteQueryDialog()
        {
            InitializeComponent();
        }
    }
}
