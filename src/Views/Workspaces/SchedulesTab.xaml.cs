/*
 * Schedules tab code-behind. Double-clicking a list item runs the view model's edit command, and
 * mouse wheel scrolling of the list is animated.
 */
using System.Windows.Controls;
using System.Windows.Input;
using iBardWpfClient.ViewModels.Workspaces;
using WpfUtil.Controls;

namespace iBardWpfClient.Views.Workspaces
{
    public partial class SchedulesTab
    {
        #region Fields

        ScrollViewerAnimator _listScrollViewerAnimator;

        #endregion

        #region Constructor

        public SchedulesTab()
        {
            this.InitializeComponent();

            this.Loaded += (param0, param1) =>
            {
                this._listScrollViewerAnimator = new ScrollViewerAnimator(this.ListScrollViewer, ScrollViewerAnimator.DefaultDurationLogical);
            };
        }
        #endregion
        #region Overrides

        private void ListViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The command receives the view model's SelectedScheduleIndex, not anything taken from
            // the clicked item. It therefore edits whichever schedule the view model holds as
            // selected.
            var vm = (SchedulesVM)this.DataContext;

            var idx = vm.SelectedScheduleIndex;

            vm.EditScheduleCommand.Execute(idx);
        }
        #endregion

        #region Private methods

        private void ListScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            // Half the wheel delta is subtracted from the current offset. Delta 120 targets 60
            // units higher, and Delta -120 targets 60 units lower.
            if (e.Delta > 0)
            {
                this._listScrollViewerAnimator.Up(this.ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
            }
            else
            {
                this._listScrollViewerAnimator.Down(this.ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
            }
        }
    }
        #endregion
}
