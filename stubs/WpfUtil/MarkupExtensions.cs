// Stand-in for the maker's WpfUtil.MarkupExtensions: a binding that tells whether a flags value shares a flag with a set.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace WpfUtil.MarkupExtensions
{
    /// <summary>
    /// Binds to PropertyName of the data context and gives true when its value has a flag in
    /// common with Collection.
    /// </summary>
    public class ContaingFlag<T> : MarkupExtension, IValueConverter where T : struct
    {
        public T Collection { get; set; }

        public string PropertyName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(PropertyName) { Converter = this }.ProvideValue(serviceProvider);
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T && (System.Convert.ToInt64(value) & System.Convert.ToInt64(Collection)) != 0;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
