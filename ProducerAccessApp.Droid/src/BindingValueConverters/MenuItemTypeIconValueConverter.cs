using System;
using System.Globalization;
using Android.Content;
using ProducerAccessApp.Core.Models;
using MvvmCross.Platform.Converters;

namespace ProducerAccessApp.Droid.BindingValueConverters
{
    /// <summary>
    /// A menu item's icon, as a drawable resource id.
    /// </summary>
    public class MenuItemTypeIconValueConverter : MvxValueConverter<MenuItem.MenuItemType, int>
    {
        /// <summary>
        /// The icons are this app's own resource ids, so the context is not needed to find them.
        /// </summary>
        public MenuItemTypeIconValueConverter(Context context)
        {
        }

        protected override int Convert(MenuItem.MenuItemType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case MenuItem.MenuItemType.Accounts: return Resource.Drawable.ic_menu_accounts;
                case MenuItem.MenuItemType.AddModules: return Resource.Drawable.ic_menu_add_modules;
                case MenuItem.MenuItemType.Modules: return Resource.Drawable.ic_menu_modules;
                case MenuItem.MenuItemType.Statements: return Resource.Drawable.ic_menu_statements;
                case MenuItem.MenuItemType.CheckRegister: return Resource.Drawable.ic_menu_check_register;
                case MenuItem.MenuItemType.OwnershipStatement: return Resource.Drawable.ic_menu_ownership_statement;
                case MenuItem.MenuItemType.Signatures: return Resource.Drawable.ic_menu_signatures;
                default: return Resource.Drawable.ic_menu_home;
            }
        }
    }
}
