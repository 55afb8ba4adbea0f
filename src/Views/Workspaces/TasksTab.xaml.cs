using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Themes.UserControls;
using System.Windows.Media.Animation;
using Language;
using Utils;
using iBardWpfClient.ViewModels.Items.ListView;
using System.Collections.Generic;
using System.Linq;
using iBardWpfClient.ViewModels.Items.Tasks;
using iBardWpfClient.ViewModels.Workspaces;
using WpfUtil.Controls;
using IBardCore;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Modals.Actions;

namespace iBardWpfClient.Views.Workspaces
{
    /// <summary>
    /// Interaction logic for TasksTab.xaml
    /// </summary>
    public partial class TasksTab : UserControl
    {
        private ScrollViewerAnimator _listScrollViewerAnimator;

        public TasksTab()
        {
            InitializeComponent();
            // The animator is created on Loaded, and the mouse wheel handler assumes it already
            // exists.
            Loaded += (sender, args) => { _listScrollViewerAnimator = new ScrollViewerAnimator(ListScrollViewer, 0.2); };
        }

        private void TasksListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a selection whose first added item is not a file, two-way synchronization or
            // SQL Server task, and leaves SelectedTasks unchanged. A pure deselection, with no
            // added items, still passes.
            if (e.AddedItems.Count > 0 && !(e.AddedItems[0] is TaskFileVM) && !(e.AddedItems[0] is TaskTwoWaySynchronizationVM) && !(e.AddedItems[0] is TaskSQLServerVM))
                return;

            IListItem i = (IListItem)TasksListView.SelectedItem;
            IList<IListItem> itms = TasksListView.SelectedItems.Cast<IListItem>().ToList();

            // Osiaga dodatkowy efekt: jezeli uruchomione jest jakies zadanie wtedy po zmianie filtra niepotrzebnie zapamietuje
            // zaznaczenie zadania
            ((TasksVM)DataContext).SelectedTasks = itms;
            TasksListView.ScrollIntoView(i);
        }

        private void ListScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            // WPF contains odd ScrollChanged animations that interfere with ScrollViewerAnimator
            // so events has to be handled in this weird fashion
            if (e.Delta > 0)
                _listScrollViewerAnimator.Up(ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
            else
                _listScrollViewerAnimator.Down(ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
        }
    }
}
