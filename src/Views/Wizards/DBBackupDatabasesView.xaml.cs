/*
 * User control whose code-behind does nothing except load its XAML layout.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class DBBackupDatabasesView : UserControl
    {
        public DBBackupDatabasesView()
        {
            InitializeComponent();
        }
    }
}
