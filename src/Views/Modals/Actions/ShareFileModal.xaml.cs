/*
 * Code-behind for the share dialog. It limits the expiration picker to dates from now on and swaps
 * a password panel for a PasswordBox when the view model allows a password. It passes typed
 * passwords to the view model and copies the sharing link to the clipboard. It also selects the
 * whole link when its text box takes focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using iBardWpfClient.Infrastructure;
using iBardWpfClient.ViewModels.Items;
using Language;
using IBardCore;
using System.Windows.Media.Animation;
using Themes.UserControls;
using Hardcodet.Wpf.GenericTreeView;

namespace iBardWpfClient.Views.Modals.Actions
{
    /// <summary>
    /// Interaction logic for ShareFileModal.xaml
    /// </summary>
    public partial class ShareFileModal : Window
    {
        public ShareFileModal()
        {
            InitializeComponent();
            // Set once at construction, so earlier dates are not offered.
            ExpirationDatePicker.DisplayDateStart = DateTime.Now;
        }

        private void PasswordButtonClicked(object sender, RoutedEventArgs e)
        {
            var dataContextViewModel = DataContext as iBardWpfClient.ViewModels.Modals.Actions.ShareFileVM;
            if (dataContextViewModel == null)
                return;

            // The password input appears only when the view model's CheckCanCreatePassword returns
            // true.
            var check = dataContextViewModel.CheckCanCreatePassword();
            if (check)
            {
                ShowPasswordboxInput();
            }
        }

        /// <summary>
        /// Shows the box in place of the panel and focuses it; PasswordBoxLostFocus later swaps
        /// them back.
        /// </summary>
        private void ShowPasswordboxInput()
        {
            PasswordPanel.Visibility = Visibility.Collapsed;
            PasswordBox.Visibility = Visibility.Visible;

            PasswordBox.Focus();
        }

        private void PasswordBoxLostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox.Visibility = Visibility.Collapsed;
            PasswordPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A PasswordBox can't be bound, so the typed password is handed to the view model here,
        /// while there is a link to protect.
        /// </summary>
        private void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var dataContextViewModel = DataContext as iBardWpfClient.ViewModels.Modals.Actions.ShareFileVM;
            if (dataContextViewModel != null && dataContextViewModel.IsLinkGenerated)
                dataContextViewModel.Password = PasswordBox.Password;
        }

        private void CopyLinkButtonClick(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(SharingLinkTextBox.Text);
        }

        /// <summary>
        /// Makes the PasswordBox visible again and returns focus to it.
        /// </summary>
        private void TempPasswordBoxLostFocuse(object sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox.Visibility = Visibility.Visible;
            PasswordBox.Focus();
        }

        private void SelectLink(object sender, KeyboardFocusChangedEventArgs e)
        {
            SharingLinkTextBox.SelectAll();
        }

        /// <summary>
        /// The first mouse press on an unfocused text box is consumed and only gives it focus. A
        /// caret placed by that click would otherwise replace the full selection made by
        /// SelectLink.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var senderAsTextBox = sender as TextBox;

            if (senderAsTextBox == null || senderAsTextBox.IsKeyboardFocusWithin)
                return;

            e.Handled = true;
            senderAsTextBox.Focus();
        }
    }
}
