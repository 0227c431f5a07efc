/*
 * Maps a settings item type to its label by reading a string resource through the context passed
 * in, one resource per listed type.
 */
using System;
using System.Globalization;
using Android.Content;
using ProducerAccessApp.Core.Models.Settings;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// A settings item's name, from the string resources.
    /// </summary>
    public class SettingsMenuItemTypeValueConverter : MvxValueConverter<SettingsMenuItemType, string>
    {
        private readonly Context _context;

        public SettingsMenuItemTypeValueConverter(Context context)
        {
            // Stored unchecked; a null context would only fail later, when Convert reads
            // Resources.
            _context = context;
        }

        protected override string Convert(SettingsMenuItemType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case SettingsMenuItemType.Email: return _context.Resources.GetString(Resource.String.settings_item_email);
                case SettingsMenuItemType.MobileNumbers: return _context.Resources.GetString(Resource.String.settings_item_mobile_numbers);
                case SettingsMenuItemType.Alerts: return _context.Resources.GetString(Resource.String.settings_item_alerts);
                case SettingsMenuItemType.Futures: return _context.Resources.GetString(Resource.String.settings_item_futures);
                // Any type not matched above gets the log-out label, so an unlisted item would
                // read as log out in the settings list.
                default: return _context.Resources.GetString(Resource.String.settings_item_logout);
            }
        }
    }
}
