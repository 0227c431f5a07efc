/*
 * Display binding that labels a statement number for list rows.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    public class StatementNumberValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and empty both give an empty string rather than a bare label; "1042" becomes
            // "Statement #1042".
            return string.IsNullOrEmpty(value) ? string.Empty : $"Statement #{value}";
        }
    }
}
