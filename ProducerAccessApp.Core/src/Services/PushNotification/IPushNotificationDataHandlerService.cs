/*
 * Processes notification JSON data asynchronously and reports the outcome as a bool.
 */
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public interface IPushNotificationDataHandlerService
    {
        Task<bool> ProcessNotificationDataAsync(string notificationJsonData);
    }
}
