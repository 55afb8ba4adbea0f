/*
 * One-way converter that picks an SVG icon for a backup notifications view model. A
 * DatabaseBackupNotificationsVM gets the database icon and any other BackupNotificationsVM gets
 * the properties icon.
 */
using iBardWpfClient.ViewModels.Modals;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace iBardWpfClient.Views.Helpers.Converters
{
    public sealed class BackupTaskToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var task = value as BackupNotificationsVM;

            // Null, or a value of any other type, yields no image rather than an exception.
            if (task == null)
                return null;

            // This is a type test, so subclasses of DatabaseBackupNotificationsVM also get the
            // database icon.
            if (!(task is DatabaseBackupNotificationsVM))
                return IconsProvider.Instance.GetSvgImage("ActionIconPropertiesSvg");

            return IconsProvider.Instance.GetSvgImage("DatabaseSvg");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
