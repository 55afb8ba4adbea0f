/*
 * Window code-behind holding nothing but the XAML-loading constructor.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    public partial class ScheduleEditModal : Window
    {
        public ScheduleEditModal()
        {
            InitializeComponent();
        }
    }
}
