using System.Windows.Controls;

namespace iBardWpfClient.Views.Items
{
    /// <summary>
    /// Interaction logic for RemoteContentPanel.xaml: the remote folder tree with the options of
    /// the chosen action, over a RemoteContentPanelVM.
    /// </summary>
    public partial class RemoteContentPanel : UserControl
    {
        public RemoteContentPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After this, selecting in the tree no longer selects the remote nodes.
        /// </summary>
        public void DisconnectSelectedNodeEvent()
        {
            Tree.DisconnectSelectEvent();
        }
    }
}
