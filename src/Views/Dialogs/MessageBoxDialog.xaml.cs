/*
 * Code-behind for a message dialog. Hyperlink clicks that bubble up from its content open the
 * link's address through the operating system. A debug button breaks into an attached debugger.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using iBardWpfClient.ViewModels.Dialogs;


namespace iBardWpfClient.Views.Dialogs
{
    public partial class MessageBoxDialog
    {
        public MessageBoxDialog()
        {
            this.InitializeComponent();
        }

        #region Overrides

        private void MessageHtmlTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            this.AddHandler(Hyperlink.ClickEvent, new RoutedEventHandler(this.Hyperlink_Click));
        }

        #endregion

        #region Private methods

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks whose original source is a Hyperlink are acted on. Marking them handled
            // stops further bubbling.
            if (e.OriginalSource is Hyperlink)
            {
                Process.Start((e.OriginalSource as Hyperlink).NavigateUri.AbsoluteUri);

                e.Handled = true;
            }
        }

        private void DebugButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = (MessageBoxVM)this.DataContext;
            // The view model's exception is held in a local so it can be inspected when
            // Debugger.Break stops execution.
            var exc = vm.Exception;
            Debugger.Break();
        }

        #endregion
    }
}
