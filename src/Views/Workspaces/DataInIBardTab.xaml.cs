/*
 * Code-behind for a tab that lists remote files and folders in two interchangeable views, a
 * standard list and a tile list, with one visible at a time. When the control loads, it finds the
 * ScrollViewer inside each list, wraps it in an animator that the mouse-wheel handlers drive, and
 * passes the view model's nodes helper to the navigation path. The other handlers switch views,
 * hide toolbar separators around disabled button groups, keep the select-all checkbox in step with
 * the standard list, and open a folder on double click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfUtil.Controls;
using WpfUtil.Helpers;
using iBardWpfClient.ViewModels.Items.Tree;
using iBardWpfClient.ViewModels.Workspaces.Data;
using iBardWpfClient.Views.Items.Parts;

namespace iBardWpfClient.Views.Workspaces
{
    /// <summary>
    /// Logic of user control showing files and directories in iBardStructure
    /// </summary>
    public partial class DataInIBardTab
    {
        /// <summary>
        /// Animators and the ScrollViewers they move. All four are set in the Loaded handler and
        /// read by the wheel handlers, so those handlers rely on Loaded having run with a
        /// DataInIBardBaseVM as DataContext.
        /// </summary>
        private ScrollViewerAnimator _tileScrollAnimator;
        private ScrollViewerAnimator _listScrollAnimator;
        private ScrollViewer _remoteNodesListscrollViewer;
        private ScrollViewer _tileRemoteNodesListscrollViewer;

        public DataInIBardTab()
        {
            InitializeComponent();

            // The standard list is the starting view. The click handlers below keep the two toggle
            // buttons mutually exclusive.
            StandardListToggleButton.IsChecked = true;

            // This work waits for Loaded because the ScrollViewers sit inside the lists' templates
            // and DataContext may not be set yet in the constructor.
            Loaded += (param0, param1) =>
            {
                var viewModel = DataContext as DataInIBardBaseVM;

                // Without the expected view model nothing is wired: the animators stay null and
                // the navigation path gets no helper.
                if (viewModel == null) return;

                _remoteNodesListscrollViewer =
                    RemoteNodesList.GetDescendantByType(typeof(ScrollViewer)) as ScrollViewer;
                _tileRemoteNodesListscrollViewer =
                    TileRemoteNodesList.GetDescendantByType(typeof(ScrollViewer)) as ScrollViewer;

                _tileScrollAnimator = new ScrollViewerAnimator(_tileRemoteNodesListscrollViewer, 0.2);
                _listScrollAnimator = new ScrollViewerAnimator(_remoteNodesListscrollViewer, 0.2);


                // When a node is already open, the breadcrumb path is rebuilt from the elements of
                // its remote path, so it shows the current location at once.
                NavigationPath.Helper = viewModel.NodesHelper;
                if (viewModel.NodesHelper.CurrentlyOpendNode != null)
                {
                    NavigationPath.CreatePath(viewModel.NodesHelper.CurrentlyOpendNode.RemotePath.Elements);
                }
            };
        }

        private void RemoteNodesList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            if (e.Delta > 0)
            {
                // The target offset moves against the wheel delta, scaled down by 1.75. A notch up
                // with Delta 120 targets VerticalOffset minus about 68.6, and a notch down with
                // Delta -120 targets VerticalOffset plus about 68.6.
                _listScrollAnimator.Up(_remoteNodesListscrollViewer.VerticalOffset - e.Delta / 1.75, true);
            }
            else
            {
                _listScrollAnimator.Down(_remoteNodesListscrollViewer.VerticalOffset - e.Delta / 1.75, true);
            }
        }

        private void TileRemoteNodesList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            if (e.Delta > 0)
            {
                // This uses the same mapping as the standard list but divides by 1.5, so a 120
                // notch moves the target by 80 instead of about 68.6.
                _tileScrollAnimator.Up(_tileRemoteNodesListscrollViewer.VerticalOffset - e.Delta / 1.5, true);
            }
            else
            {
                _tileScrollAnimator.Down(_tileRemoteNodesListscrollViewer.VerticalOffset - e.Delta / 1.5, true);
            }
        }

        private void StandardListButtonClick(object sender, RoutedEventArgs e)
        {
            // It unchecks the other toggle so only one view mode looks active, then shows the
            // standard list and collapses the tile list.
            TileListToggleButton.IsChecked = false;
            RemoteNodesList.Visibility = Visibility.Visible;
            TileRemoteNodesList.Visibility = Visibility.Collapsed;
        }

        private void TileListButtonClick(object sender, RoutedEventArgs e)
        {
            StandardListToggleButton.IsChecked = false;
            RemoteNodesList.Visibility = Visibility.Collapsed;
            TileRemoteNodesList.Visibility = Visibility.Visible;
        }

        private void SecondSectionIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each separator appears in the toolbar and in the file and tile lists. All three
            // collapse only when both Versions and Properties are disabled, so one enabled button
            // keeps them visible.
            FirstSeparator.Visibility = FileListFirstSeparator.Visibility = TileListFirstSeparator.Visibility =
                                                                            !VersionsButton.IsEnabled && !PropertiesButton.IsEnabled
                                                                                ? Visibility.Collapsed
                                                                                : Visibility.Visible;
        }

        private void ThirdSectionIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SecondSeparator.Visibility = FileListSecondSeparator.Visibility = TileListSecondSeparator.Visibility =
                                                                             !DeleteButton.IsEnabled && !RenameButton.IsEnabled
                                                                                 ? Visibility.Collapsed
                                                                                 : Visibility.Visible;
        }

        private void FourthSectionIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This group has three buttons, and its separators stay visible while any one of them
            // is enabled.
            ThirdSeparator.Visibility = FileListThirdSeparator.Visibility = TileListThirdSeparator.Visibility =
                                                                           !SharingPropertiesButton.IsEnabled &&
                                                                           !DisableBackupButton.IsEnabled && !ShowPermissionsButton.IsEnabled
                                                                               ? Visibility.Collapsed
                                                                               : Visibility.Visible;
        }

        private void SelectAllClicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool. The indeterminate null state is treated like unchecked
            // and clears the selection. Only the standard list is affected, and the tile list
            // keeps its own selection.
            if (SelectAllCheckbox.IsChecked != null && SelectAllCheckbox.IsChecked.Value)
            {
                RemoteNodesList.SelectAll();
            }
            else
            {
                RemoteNodesList.UnselectAll();
            }
        }

        /// <summary>
        /// A double click on a folder of either list opens it.
        /// </summary>
        private void NodesListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as DataInIBardBaseVM;
            // It reads the ListBox that raised the event, so it works for both lists, and uses
            // that list's selected item rather than the element under the pointer. Nothing runs
            // without the expected view model or a selection.
            var info = ((ListBox)sender).SelectedItem as DataInIBardBaseVM.RemoteNodeInfo;
            if (viewModel != null && info != null)
            {
                viewModel.OpenFolderCommand.Execute(info.TreeNode as RemoteNode);
            }
        }

        private void RemoteNodesListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The checkbox is checked exactly when every item is selected. An empty list compares
            // 0 to 0 and shows it checked. Selecting all from the checkbox raises this event too,
            // which leaves the checkbox checked.
            SelectAllCheckbox.IsChecked = RemoteNodesList.SelectedItems.Count == RemoteNodesList.Items.Count;
        }
    }
}
