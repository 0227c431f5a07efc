/*
 * Keeps the app's sign-in state. LoginAsync runs the OIDC client with whatever web view WebView
 * holds at that moment, and on success stores the tokens and claims as one LoginToken in the
 * secure cache. IsLoggedInAsync, LogoutAsync and the bearer handler all read or remove that single
 * entry, which is the only state they share. GetSecureHttpClient gives clients rooted at the
 * configured API base whose requests carry the token current at send time.
 */
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.WebView;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security.Models;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Security
{
    /// <summary>
    /// Signs in by the OIDC code flow in the login screen's web view and keeps the token in the
    /// secure cache; secure clients send it as a bearer token on every request.
    /// </summary>
    public class SecurityService : ISecurityService
    {
        /// <summary>
        /// The one secure-cache key for the token: login writes it, logout removes it, and every
        /// token read uses it.
        /// </summary>
        private const string _loginTokenKey = "com.cyleria.MemberAccessApp.SecurityService.LoginToken";

        private readonly ISecureCacheStore _secureCacheStore;
        private readonly IRestApiConfig _restConfig;

        public SecurityService(ISecureCacheStore secureCacheStore, IRestApiConfig restConfig)
        {
            _secureCacheStore = secureCacheStore;
            _restConfig = restConfig;
        }

        /// <summary>
        /// Read when LoginAsync builds its client options, so only logins started after an
        /// assignment see the new value.
        /// </summary>
        public IWebView WebView { get; set; }

        public Task<OidcClientOptions> GetClientOptionsAsync()
        {
            // The parameterless overload passes no web view; only LoginAsync supplies one.
            return GetClientOptionsAsync(null);
        }

        public Task<OidcClientOptions> GetClientOptionsAsync(IWebView webview)
        {
            // Options are built fresh on each call from the static OpenIdConfig values. Nothing is
            // awaited, hence Task.FromResult.
            return Task.FromResult(new OidcClientOptions(OpenIdConfig.Authority, OpenIdConfig.ClientId, OpenIdConfig.Secret,
                OpenIdConfig.Scope, OpenIdConfig.RedirectUri, webview));
        }

        public async Task<LoginResult> LoginAsync()
        {
            try
            {
                var client = new OidcClient(await GetClientOptionsAsync(WebView));
                var result = await client.LoginAsync();
                // A protocol error comes back as a failed result, and any earlier stored token is
                // left as it was.
                if (result.IsError)
                    return new LoginResult { Success = false, ErrorMessage = result.Error };

                // The token is written only after success, replacing any earlier one under the
                // same key.
                await SetLoginTokenAsync(new LoginToken
                {
                    AccessToken = result.AccessToken,
                    AccessTokenExpiration = result.AccessTokenExpiration,
                    IdentityToken = result.IdentityToken,
                    RefreshToken = result.RefreshToken,
                    Claims = result.Claims
                });
                return new LoginResult { Success = true };
            }
            catch (Exception ex)
            {
                // Exceptions from the client or from the cache write become a failed result, so
                // callers check Success rather than catch.
                return new LoginResult { Success = false, ErrorMessage = ex.Message };
            }
        }

        public async Task<bool> IsLoggedInAsync()
        {
            var token = await GetLoginTokenAsync();
            // A stored token counts as logged in only when its access token is present.
            return token != null && !token.AccessToken.IsMissing();
        }

        public Task<LoginToken> GetLoginTokenAsync()
        {
            return _secureCacheStore.GetObjectAsync<LoginToken>(_loginTokenKey);
        }

        public Task SetLoginTokenAsync(LoginToken token)
        {
            return _secureCacheStore.InsertObjectAsync(_loginTokenKey, token);
        }

        public Task LogoutAsync()
        {
            // Removing the entry is the whole logout, so the next IsLoggedInAsync finds no token.
            return _secureCacheStore.RemoveObjectAsync(_loginTokenKey);
        }

        public HttpClient GetSecureHttpClient()
        {
            // Each call makes a new HttpClient with its own handler chain, and relative request
            // paths resolve against ApiBase.
            return new HttpClient(new BearerTokenHandler(this)) { BaseAddress = new Uri(_restConfig.ApiBase) };
        }

        /// <summary>
        /// Sets the stored access token on each request as it is sent.
        /// </summary>
        private class BearerTokenHandler : DelegatingHandler
        {
            private readonly SecurityService _securityService;

            /// <summary>
            /// A new HttpClientHandler is the inner handler, so each secure client owns its own
            /// connection handler.
            /// </summary>
            public BearerTokenHandler(SecurityService securityService) : base(new HttpClientHandler())
            {
                _securityService = securityService;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The token is reread on every send, so a login or logout after the client was
                // made applies to its next request.
                var token = await _securityService.GetLoginTokenAsync().ConfigureAwait(false);
                // With no stored token, the header is still set, carrying only the Bearer scheme
                // with a null parameter.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token?.AccessToken);
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
