/*
 * Holds the type string of a push notification.
 */
namespace ProducerAccessApp.Core.Models.PushNotification
{
    public class NotificationType
    {
        public string Type { get; set; }
    }
}
