/*
 * Window whose code-behind does nothing beyond loading its XAML markup.
 */
using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    public partial class RemoteLogoutDialog : Window
    {
        public RemoteLogoutDialog()
        {
            InitializeComponent();
        }
    }
}
