/*
 * A yes/no window that re-centres itself over the application's main window each time its rendered
 * size changes, and reports the choice through DialogResult.
 */
using iBardWpfClient.Views.Helpers;
using System.Windows;

namespace iBardWpfClient.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for YesNoDialog.xaml
    /// </summary>
    public partial class YesNoDialog : Window
    {
        public YesNoDialog()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The main window is looked up on every resize, so the dialog stays centred as it
            // grows or shrinks. With no main window it keeps its position.
            var parent = iBardWpfClient.Views.Helpers.ApplicationExt.GetMainWindow(Application.Current);
            if (parent != null)
                parent.CenterChild(this);
        }

        private void OnYesClicked(object sender, RoutedEventArgs e)
        {
            // When the dialog is shown with ShowDialog, this value is what ShowDialog returns to
            // the caller.
            DialogResult = true;
            Close();
        }
        private void OnNoClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
