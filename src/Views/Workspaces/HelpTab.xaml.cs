/*
 * Help tab code-behind. It hands the help view model's log report sub-model to the embedded report
 * control and opens clicked hyperlinks through General.OpenUrl. It also animates mouse wheel
 * scrolling of the help text.
 */
using System.Windows;
using System.Windows.Input;
using IBardCore.Utils;
using WpfUtil.Controls;

namespace iBardWpfClient.Views.Workspaces
{
    public partial class HelpTab
    {
        #region Fields

        ScrollViewerAnimator _scrollViewerAnimator;

        #endregion

        #region Constructor

        public HelpTab()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.LogReportTab_DataContextChanged;

            // The animator is only created once the tab has loaded, so _scrollViewerAnimator is
            // null before that.
            this.Loaded += (param0, param1) =>
            {
                this._scrollViewerAnimator = new ScrollViewerAnimator(this.HelpScrollViewer, ScrollViewerAnimator.DefaultDurationLogical);
            };
        }

        #endregion

        #region Overrides

        private void LogReportTab_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext is skipped, which leaves the report control with its previous
            // context. Any other DataContext must be a HelpVM.
            if (this.DataContext != null)
            {
                this._reportControl.DataContext = ((ViewModels.Workspaces.HelpVM)this.DataContext).ReportLogFilesVM;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            General.OpenUrl(((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString());
        }

        #endregion

        #region Private methods

        private void HelpScrollViewer_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The animator scrolls; the ScrollViewer's own wheel scrolling is not added to it.
            e.Handled = true;
            // Each wheel step shifts the target by Delta divided by 1.75. Delta 120 moves it about
            // 68.6 toward the top, and Delta -120 about 68.6 toward the bottom.
            if (e.Delta > 0)
            {
                this._scrollViewerAnimator.Up(this.HelpScrollViewer.VerticalOffset - e.Delta / 1.75, true);
            }
            else
            {
                this._scrollViewerAnimator.Down(this.HelpScrollViewer.VerticalOffset - e.Delta / 1.75, true);
            }
        }

        #endregion
    }
}
