/*
 * Push services numbered from 1, so a default value of 0 matches neither.
 */
namespace MemberAccess.Core.Models.PushNotification
{
    public enum PushService
    {
        Apple = 1,
        Google = 2
    }
}
