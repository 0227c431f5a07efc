/*
 * Declares asynchronous handling of notification data passed as a JSON string.
 */
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public interface INotificationOpenService
    {
        Task ProcessNotificationDataAsync(string notificationJsonData);
    }
}
