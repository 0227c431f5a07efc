using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// True (a warning) gives the warning text colour, false the default one, as colour resource ids
    /// for the TextColor binding.
    /// </summary>
    public class WarningTextColorValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? Resource.Color.text_warning : Resource.Color.text_default;
        }
    }
}
