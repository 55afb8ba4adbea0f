using System.Windows;
using System.Windows.Controls;

namespace iBardWpfClient.Views.Helpers
{
    /// <summary>
    /// A PasswordBox's password cannot be bound; this attached property carries it both ways, so it
    /// binds (and is validated) like any other value.
    /// </summary>
    public static class PasswordBoxBinding
    {
        /// <summary>
        /// The default is null, so the first value bound, even an empty one, attaches the handler.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxBinding),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject element)
        {
            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            element.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = element as PasswordBox;
            if (passwordBox == null)
            {
                return;
            }
            passwordBox.PasswordChanged -= HandlePasswordChanged;
            string password = (string)e.NewValue ?? string.Empty;
            if (passwordBox.Password != password)
            {
                passwordBox.Password = password;
            }
            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            SetPassword(passwordBox, passwordBox.Password);
        }
    }
}
