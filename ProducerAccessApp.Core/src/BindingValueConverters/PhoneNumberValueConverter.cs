/*
 * Display binding that passes a phone string through the shared phone formatter.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using ProducerAccessApp.Core.Util;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    public class PhoneNumberValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // The formatter returns the input unchanged unless it holds ten digits, or eleven
            // digits starting with 1, so partly typed numbers still show.
            return Format.FormatPhoneNumber(value);
        }
    }
}
