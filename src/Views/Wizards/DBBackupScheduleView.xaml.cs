/*
 * User control with no code-behind logic past loading its XAML markup.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class DBBackupScheduleView : UserControl
    {
        public DBBackupScheduleView()
        {
            InitializeComponent();
        }
    }
}
