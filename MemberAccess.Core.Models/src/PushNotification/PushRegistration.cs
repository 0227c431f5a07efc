/*
 * Links a device id to a push registration token for one push service.
 */
using System;

namespace MemberAccess.Core.Models.PushNotification
{
    public class PushRegistration
    {
        public string RegistrationToken { get; set; }
        public PushService PushService { get; set; }
        public Guid DeviceId { get; set; }
    }
}
