/*
 * Turns a DateTimeOffset into fixed month/day/year text with 12-hour time for display bindings.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    /// <summary>
    /// Shown in the device's local time.
    /// </summary>
    public class DateTimeOffsetValueConverter : MvxValueConverter<DateTimeOffset, string>
    {
        protected override string Convert(DateTimeOffset value, Type targetType, object parameter, CultureInfo culture)
        {
            // The invariant culture keeps the slashes and the AM/PM marker the same on every
            // locale; for example, 14:07 local shows as 2:07 PM.
            return value.ToLocalTime().ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
        }
    }
}
