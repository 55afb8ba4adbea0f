/*
 * User control code-behind; its constructor only loads the XAML and nothing more.
 */
using System.Windows.Controls;

namespace iBardWpfClient.Views.Wizards
{
    public partial class DBBackupConnectionView : UserControl
    {
        public DBBackupConnectionView()
        {
            InitializeComponent();
        }
    }
}
