/*
 * Plain window whose constructor only loads the XAML layout.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    public partial class FilterForEditModal : Window
    {
        public FilterForEditModal()
        {
            InitializeComponent();
        }
    }
}
