using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// A checked or unchecked icon, as a drawable resource id.
    /// </summary>
    public class CheckedIconValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? Resource.Drawable.ic_checked : Resource.Drawable.ic_unchecked;
        }
    }
}
