/*
 * Adds helpers that read the user name and default producer id from a login token's claims. Each
 * returns null when that claim is absent.
 */
using ProducerAccessApp.Core.Security.Models;

namespace ProducerAccessApp.Core.Security
{
    public static class Extensions
    {
        public static string GetUserName(this LoginToken token) => token.Claims.FindFirst("name")?.Value;
        public static string GetDefaultProducerId(this LoginToken token) => token.Claims.FindFirst("user_number_id")?.Value;

        public static bool IsMissing(this string value) => string.IsNullOrEmpty(value);
    }
}
