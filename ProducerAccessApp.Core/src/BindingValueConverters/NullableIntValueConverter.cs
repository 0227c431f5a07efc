using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    /// <summary>
    /// Two-way between an int? and the typed text: empty or non-numeric text reads as null.
    /// </summary>
    public class NullableIntValueConverter : MvxValueConverter<int?, string>
    {
        protected override string Convert(int? value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
        }

        protected override int? ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : (int?)null;
        }
    }
}
