/*
 * Turns a boolean into one of two status strings read through the context; the culture and
 * parameter arguments are unused.
 */
using System;
using System.Globalization;
using Android.Content;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// A scale ticket's status from its reversed flag, from the string resources.
    /// </summary>
    public class ScaleTicketStatusValueConverter : MvxValueConverter<bool, string>
    {
        private readonly Context _context;

        public ScaleTicketStatusValueConverter(Context context)
        {
            _context = context;
        }

        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            // True picks the reversed text and false the active text; there is no third state, so
            // a ticket reads active unless it is flagged reversed.
            return _context.Resources.GetString(value ? Resource.String.scale_ticket_status_reversed : Resource.String.scale_ticket_status_active);
        }
    }
}
