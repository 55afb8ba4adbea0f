/*
 * One-way converter that turns an enabled flag into an application resource: MainThemeColor when
 * true, ControlSoftColor when false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace iBardWpfClient.Views.Helpers.Converters
{
    public sealed class BackupNotificationsFlagToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws when the value is null or not a bool, so the binding source must be
            // a bool.
            var enabled = (bool)value;

            if (!enabled)
                return Application.Current.FindResource("ControlSoftColor");
            return Application.Current.FindResource("MainThemeColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so use this only in one-way bindings.
            throw new NotSupportedException();
        }
    }
}
