/*
 * Window holding the remote content tree; its button3 click relays to the tree control's
 * disconnect method.
 */
using System.Windows;
using System.Windows.Controls;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Items;
using Language;
using IBardCore;
using System.Windows.Media.Animation;
using Themes.UserControls;
using Hardcodet.Wpf.GenericTreeView;

namespace iBardWpfClient.Views.Windows
{
    /// <summary>
    /// Interaction logic for RemoteContentWindow.xaml
    /// </summary>
    public partial class RemoteContentWindow : Window
    {
        public RemoteContentWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the click on to the tree's DisconnectSelectedNodeEvent.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            RemoteContentTree.DisconnectSelectedNodeEvent();
        }
    }
}
