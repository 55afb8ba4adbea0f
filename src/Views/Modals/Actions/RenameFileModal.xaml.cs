/*
 * The constructor only loads the window's XAML; there is no other code here.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals.Actions
{
    public partial class RenameFileModal : Window
    {
        public RenameFileModal()
        {
            InitializeComponent();
        }
    }
}
