/*
 * Declares saving, reading, upload-ensuring and removing of a push registration, where saving
 * takes a registration token and its PushService.
 */
using MemberAccess.Core.Models.PushNotification;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public interface IPushNotificationService
    {
        Task SaveRegistrationAsync(string registrationToken, PushService pushService);

        Task<PushRegistration> GetRegistrationAsync();

        Task EnsureRegistrationUploadedAsync();

        Task RemoveRegistrationAsync();
    }
}
