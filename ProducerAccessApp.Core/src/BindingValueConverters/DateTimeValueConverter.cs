/*
 * Shows a DateTime as month/day/year with 12-hour time, without any time zone conversion.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    public class DateTimeValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is printed as it is, whatever its Kind. The invariant culture fixes the
            // separators and AM/PM regardless of device locale.
            return value.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
        }
    }
}
