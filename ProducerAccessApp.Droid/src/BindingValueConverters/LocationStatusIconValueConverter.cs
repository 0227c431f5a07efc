/*
 * Maps a location state to the drawable shown for it, so a bound image view changes its icon
 * whenever the bound state changes.
 */
using System;
using System.Globalization;
using ProducerAccessApp.Core.Models.ModuleTracking;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// The location state's icon, as a drawable resource id.
    /// </summary>
    public class LocationStatusIconValueConverter : MvxValueConverter<LocationStatus, int>
    {
        protected override int Convert(LocationStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case LocationStatus.Located: return Resource.Drawable.ic_location_located;
                case LocationStatus.LocationError: return Resource.Drawable.ic_location_error;
                // Every value other than Located and LocationError, including any enum value not
                // named here, falls to the not-requested icon.
                default: return Resource.Drawable.ic_location_not_requested;
            }
        }
    }
}
