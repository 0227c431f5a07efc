/*
 * Entry kinds of the settings menu; Email is the zero value of the type.
 */
namespace ProducerAccessApp.Core.Models.Settings
{
    public enum SettingsMenuItemType
    {
        Email,
        MobileNumbers,
        Alerts,
        Futures,
        Logout
    }
}
