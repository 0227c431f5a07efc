/*
 * Supplies the OpenID Connect client settings. Only Authority is re-read from the environment on
 * every access, falling back to a fixed default when the variable is unset.
 */
namespace ProducerAccessApp.Core.Security
{
    public static class OpenIdConfig
    {
        public static string Authority => System.Environment.GetEnvironmentVariable("PRODUCER_ACCESS_AUTHORITY") ?? "https://auth.growerportal.example";

        public static string Secret { get; } = "YOUR_CLIENT_SECRET";
        public static string ClientId { get; } = "YOUR_CLIENT_ID";
        /// <summary>
        /// offline_access asks the provider to also issue a refresh token.
        /// </summary>
        public static string Scope { get; } = "openid profile produceraccessapi offline_access ups_profile ups_roles ups_subusers";
        public static string RedirectUri { get; } = "com.growerportal.auth.produceraccess://authcallback";
    }
}
