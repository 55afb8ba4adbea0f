using System.Windows;
using System.Windows.Controls;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.ViewModels.Wizards.FilesBackupVMs;

namespace iBardWpfClient.Views.Wizards
{
    /// <summary>
    /// The local tree of a files step or of the local files view, with a box to tick per node.
    /// </summary>
    public partial class LocalTreeView : UserControl
    {
        public LocalTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tree's owner learns that the selected paths changed: a wizard step checks them anew,
        /// so the wizard knows whether it may go on.
        /// </summary>
        private void OnNodeCheckClick(object sender, RoutedEventArgs e)
        {
            var tree = DataContext as FilesBackupVM;
            if (tree != null)
                tree.SelectionChanged();
            var owner = DataContext as BaseViewModel;
            if (owner != null)
                owner.Validate();
        }
    }
}
