/*
 * Window code-behind that only loads its XAML in the constructor.
 */
using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    public partial class FileExceedsQuotaDialog : Window
    {
        public FileExceedsQuotaDialog()
        {
            InitializeComponent();
        }
    }
}
