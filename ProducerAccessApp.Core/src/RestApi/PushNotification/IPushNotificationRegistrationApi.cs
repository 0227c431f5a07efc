/*
 * Declares a Refit HTTP contract that saves or deletes a push notification registration, each
 * request sending a bearer Authorization header.
 */
using MemberAccess.Core.Models.PushNotification;
using Refit;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.PushNotification
{
    public interface IPushNotificationRegistrationApi
    {
        [Headers("Authorization: Bearer")]
        [Post("/PushNotificationRegistration")]
        Task SavePushRegistration(PushRegistration registration);

        /// <summary>
        /// The push service and the registration token both fill URL path segments.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Delete("/PushNotificationRegistration/{pushService}/{registrationToken}")]
        Task DeletePushRegistration(PushService pushService, string registrationToken);
    }
}
