/*
 * Settings menu entry, identified only by its item type.
 */
namespace ProducerAccessApp.Core.Models.Settings
{
    public class SettingsMenuItem
    {
        public SettingsMenuItemType ItemType { get; set; }
    }
}
