/*
 * Filters list tab whose mouse wheel scrolling is animated; giving keyboard focus to a row selects
 * it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WpfUtil.Controls;

namespace iBardWpfClient.Views.Workspaces
{
    public partial class FiltersTab : UserControl
    {
        ScrollViewerAnimator _listScrollViewerAnimator;

        public FiltersTab()
        {
            this.InitializeComponent();
            
            // The animator is created on Loaded, so the field is null until then.
            this.Loaded += (param0, param1) =>
            {
                this._listScrollViewerAnimator = new ScrollViewerAnimator(this.ListScrollViewer, ScrollViewerAnimator.DefaultDurationLogical);   
            };
        }

        private void ListScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            // The target offset moves by half the wheel delta, against its sign. One notch away
            // from the user (Delta 120) targets VerticalOffset minus 60, and Delta -120 targets
            // VerticalOffset plus 60.
            if (e.Delta > 0)
            {
                this._listScrollViewerAnimator.Up(this.ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
            }
            else
            {
                this._listScrollViewerAnimator.Down(this.ListScrollViewer.VerticalOffset - e.Delta / 2.0, true);
            }
        }

        private void FilterRow_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((ListViewItem)sender).IsSelected = true;
        }
    }
}
