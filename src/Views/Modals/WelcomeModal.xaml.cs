/*
 * Window that only loads its XAML when it is constructed.
 */
using System.Windows;

namespace iBardWpfClient.Views.Modals
{
    public partial class WelcomeModal : Window
    {
        public WelcomeModal()
        {
            InitializeComponent();
        }
    }
}
