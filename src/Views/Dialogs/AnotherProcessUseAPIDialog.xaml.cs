/*
 * A WPF dialog window; its constructor loads the layout declared in XAML.
 */
using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    public partial class AnotherProcessUseAPIDialog : Window
    {
        public AnotherProcessUseAPIDialog()
        {
            InitializeComponent();
        }
    }
}
