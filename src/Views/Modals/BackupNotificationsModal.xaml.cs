/*
 * Window code-behind: the constructor loads the XAML, with no further logic.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    public partial class BackupNotificationsModal : Window
    {
        public BackupNotificationsModal()
        {
            InitializeComponent();
        }
    }
}
