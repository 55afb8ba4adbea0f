using System.Windows.Controls;

namespace iBardWpfClient.Views.Items
{
    /// <summary>
    /// Shows a NewVersionPanelVM: the versions, the download progress and the update commands.
    /// </summary>
    public partial class NewVersionPanel : UserControl
    {
        public NewVersionPanel()
        {
            InitializeComponent();
        }
    }
}
