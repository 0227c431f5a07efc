using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    /// <summary>
    /// Two-way between a price and its text with two decimals, the form PriceInputTextWatcher types.
    /// </summary>
    public class PriceConverter : MvxValueConverter<decimal, string>
    {
        protected override string Convert(decimal value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        protected override decimal ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : 0m;
        }
    }
}
