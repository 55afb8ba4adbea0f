using System;
using System.Globalization;
using System.Windows.Data;

namespace iBardWpfClient.Views.Helpers.Converters
{
    /// <summary>
    /// True when the bound enum value is the one named by the parameter (any of its names); a radio
    /// button that gets checked sets that value.
    /// </summary>
    public sealed class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && Enum.Parse(value.GetType(), (string)parameter).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
