/*
 * Holds one email address string.
 */
namespace MemberAccess.Core.Models.Settings
{
    public class EmailSettings
    {
        public string EmailAddress { get; set; }
    }
}
