/*
 * Turns a menu item type into its display name by reading a string resource through the context
 * given at construction, so the text comes from the app's localised resources and the culture
 * argument is ignored.
 */
using System;
using System.Globalization;
using Android.Content;
using ProducerAccessApp.Core.Models;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// A menu item's name, from the string resources.
    /// </summary>
    public class MenuItemTypeValueConverter : MvxValueConverter<MenuItem.MenuItemType, string>
    {
        /// <summary>
        /// Kept for the converter's life; every conversion reads strings through it, so it must not
        /// be null.
        /// </summary>
        private readonly Context _context;

        public MenuItemTypeValueConverter(Context context)
        {
            _context = context;
        }

        protected override string Convert(MenuItem.MenuItemType value, Type targetType, object parameter, CultureInfo culture)
        {
            // One case per listed type; a type with no case here shows the home label.
            switch (value)
            {
                case MenuItem.MenuItemType.Accounts: return _context.Resources.GetString(Resource.String.menu_item_accounts);
                case MenuItem.MenuItemType.AddModules: return _context.Resources.GetString(Resource.String.menu_item_add_modules);
                case MenuItem.MenuItemType.Modules: return _context.Resources.GetString(Resource.String.menu_item_modules);
                case MenuItem.MenuItemType.Statements: return _context.Resources.GetString(Resource.String.menu_item_statements);
                case MenuItem.MenuItemType.CheckRegister: return _context.Resources.GetString(Resource.String.menu_item_check_register);
                case MenuItem.MenuItemType.OwnershipStatement: return _context.Resources.GetString(Resource.String.menu_item_ownership_statement);
                case MenuItem.MenuItemType.Signatures: return _context.Resources.GetString(Resource.String.menu_item_signatures);
                // Any type not matched above gets the home name, the same fallback the icon
                // converter uses for its drawable.
                default: return _context.Resources.GetString(Resource.String.menu_item_home);
            }
        }
    }
}
