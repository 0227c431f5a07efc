using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// False gives the warning text colour, true the default one, for flags such as active or
    /// eligible.
    /// </summary>
    public class InvertedWarningTextColorValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? Resource.Color.text_default : Resource.Color.text_warning;
        }
    }
}
