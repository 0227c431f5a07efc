using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    /// <summary>
    /// Formats the value with the converter parameter as a composite format string, e.g. "{0:N0} bales".
    /// </summary>
    public class StringFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return parameter == null ? value?.ToString() : string.Format(culture, parameter.ToString(), value);
        }
    }
}
