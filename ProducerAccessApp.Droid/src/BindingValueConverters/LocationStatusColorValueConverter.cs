using System;
using System.Globalization;
using ProducerAccessApp.Core.Models.ModuleTracking;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// The location icon's tint, as a colour resource id; 0 (no tint) before a location is asked for.
    /// </summary>
    public class LocationStatusColorValueConverter : MvxValueConverter<LocationStatus, int>
    {
        protected override int Convert(LocationStatus value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case LocationStatus.Located: return Resource.Color.location_located;
                case LocationStatus.LocationError: return Resource.Color.location_error;
                default: return 0;
            }
        }
    }
}
