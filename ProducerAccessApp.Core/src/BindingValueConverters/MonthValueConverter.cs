using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Core.BindingValueConverters
{
    /// <summary>
    /// A month number (1-12) as its short name, e.g. 3 as "Mar".
    /// </summary>
    public class MonthValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return value >= 1 && value <= 12 ? CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(value) : string.Empty;
        }
    }
}
