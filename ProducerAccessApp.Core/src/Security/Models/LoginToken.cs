/*
 * Holds a login's access, identity and refresh tokens, the access token's expiry, and the claims
 * that the security extensions read by name.
 */
using System;
using IdentityModel.OidcClient;

namespace ProducerAccessApp.Core.Security.Models
{
    public class LoginToken
    {
        public string AccessToken { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string IdentityToken { get; set; }
        public string RefreshToken { get; set; }
        public Claims Claims { get; set; }
    }
}
