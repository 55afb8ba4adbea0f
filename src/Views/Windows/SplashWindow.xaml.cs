using System.Windows;

namespace iBardWpfClient.Views.Windows
{
    /// <summary>
    /// Shown while the client starts; its view model follows the startup phases.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
