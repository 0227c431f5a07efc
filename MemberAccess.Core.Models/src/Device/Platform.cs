/*
 * Lists the two device platforms; their values default to 0 and 1.
 */
namespace MemberAccess.Core.Models.Device
{
    public enum Platform
    {
        Android,
        iOS
    }
}
