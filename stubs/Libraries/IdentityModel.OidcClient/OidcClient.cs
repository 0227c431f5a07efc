// Replacement for IdentityModel.OidcClient 1.x's client and options (stand-in, see README): the
// authorization code flow only. The sign-in page runs in the options' IWebView; the code is traded at
// {Authority}/connect/token. The claims are read from the id token's payload WITHOUT checking its
// signature (only its nonce is compared), so this is no validating client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Results;
using IdentityModel.OidcClient.WebView;
using Newtonsoft.Json.Linq;

namespace IdentityModel.OidcClient
{
    public class OidcClientOptions
    {
        public OidcClientOptions() { }

        public OidcClientOptions(string authority, string clientId, string clientSecret, string scope, string redirectUri, IWebView webView = null)
        {
            Authority = authority;
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scope = scope;
            RedirectUri = redirectUri;
            WebView = webView;
        }

        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
        public string RedirectUri { get; set; }
        public IWebView WebView { get; set; }
    }

    /// <summary>What PrepareLoginAsync made: the sign-in URL and the values the answer must match.</summary>
    public class AuthorizeState
    {
        public string StartUrl { get; set; }
        public string State { get; set; }
        public string Nonce { get; set; }
        public string RedirectUri { get; set; }
    }

    public class OidcClient
    {
        static readonly HttpClient Http = new HttpClient();

        public OidcClient(OidcClientOptions options)
        {
            Options = options;
        }

        public OidcClientOptions Options { get; }

        /// <summary>Runs the whole sign-in: the page in the web view, then the code exchange.</summary>
        public async Task<LoginResult> LoginAsync()
        {
            if (Options.WebView == null) return new LoginResult("No web view");
            var state = await PrepareLoginAsync();
            var result = await Options.WebView.InvokeAsync(new InvokeOptions(state.StartUrl, state.RedirectUri));
            if (result.ResultType != InvokeResultType.Success)
                return new LoginResult(result.Error ?? result.ResultType.ToString());
            return await ProcessResponseAsync(result.Response, state);
        }

        public Task<AuthorizeState> PrepareLoginAsync()
        {
            var state = new AuthorizeState { State = RandomValue(), Nonce = RandomValue(), RedirectUri = Options.RedirectUri };
            state.StartUrl = Endpoint("authorize") + "?" + Form(new Dictionary<string, string>
            {
                ["client_id"] = Options.ClientId,
                ["redirect_uri"] = Options.RedirectUri,
                ["response_type"] = "code",
                ["scope"] = Options.Scope,
                ["state"] = state.State,
                ["nonce"] = state.Nonce
            });
            return Task.FromResult(state);
        }

        /// <summary>Reads code and state from the redirect URL and trades the code for tokens.</summary>
        public async Task<LoginResult> ProcessResponseAsync(string data, AuthorizeState state)
        {
            var values = ParseResponse(data);
            if (values.TryGetValue("error", out var error)) return new LoginResult(error);
            if (!values.TryGetValue("code", out var code)) return new LoginResult("Missing code");
            if (!values.TryGetValue("state", out var returnedState) || returnedState != state.State)
                return new LoginResult("Invalid state");

            JObject token;
            try
            {
                var response = await Http.PostAsync(Endpoint("token"), new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = code,
                    ["redirect_uri"] = state.RedirectUri,
                    ["client_id"] = Options.ClientId,
                    ["client_secret"] = Options.ClientSecret
                }));
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    return new LoginResult($"Token endpoint: {(int)response.StatusCode} {body}");
                token = JObject.Parse(body);
            }
            catch (HttpRequestException ex)
            {
                return new LoginResult(ex.Message);
            }

            var idToken = (string)token["id_token"];
            var claims = idToken == null ? new Claims() : ReadClaims(idToken);
            var nonce = claims.FindFirst("nonce")?.Value;
            if (nonce != null && nonce != state.Nonce) return new LoginResult("Invalid nonce");

            return new LoginResult
            {
                AccessToken = (string)token["access_token"],
                AccessTokenExpiration = DateTime.Now.AddSeconds((int?)token["expires_in"] ?? 0),
                IdentityToken = idToken,
                RefreshToken = (string)token["refresh_token"],
                Claims = claims
            };
        }

        /// <summary>The claims of a JWT's payload (base64url JSON); arrays give one claim per element. No signature check.</summary>
        static Claims ReadClaims(string jwt)
        {
            var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            part = part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=');
            var payload = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(part)));
            var claims = new Claims();
            foreach (var property in payload.Properties())
            {
                var items = property.Value is JArray array ? array.ToList() : new List<JToken> { property.Value };
                claims.AddRange(items.Select(v => new Claim(property.Name,
                    v.Type == JTokenType.String ? (string)v : v.ToString(Newtonsoft.Json.Formatting.None))));
            }
            return claims;
        }

        /// <summary>
        /// Both endpoints are fixed paths under Authority in this stub; the OidcClient library
        /// reads the authorize and token endpoints from the authority's discovery document.
        /// </summary>
        string Endpoint(string name) => Options.Authority.TrimEnd('/') + "/connect/" + name;

        static string RandomValue() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        static string Form(Dictionary<string, string> values) =>
            string.Join("&", values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));

        static Dictionary<string, string> ParseResponse(string url)
        {
            var start = url.IndexOfAny(new[] { '?', '#' });
            var query = start < 0 ? url : url.Substring(start + 1);
            var values = new Dictionary<string, string>();
            foreach (var pair in query.Split('&', '#').Where(p => p.Length > 0))
            {
                var eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                var value = eq < 0 ? "" : pair.Substring(eq + 1);
                values[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return values;
        }
    }
}

namespace IdentityModel.OidcClient.Results
{
    /// <summary>The outcome of a sign-in (in its own namespace so it does not clash with the app's LoginResult).</summary>
    public class LoginResult
    {
        public LoginResult() { }
        public LoginResult(string error) { Error = error; }

        public bool IsError => Error != null;
        public string Error { get; set; }
        public string AccessToken { get; set; }
        public DateTime AccessTokenExpiration { get; set; }
        public string IdentityToken { get; set; }
        public string RefreshToken { get; set; }
        public Claims Claims { get; set; }
    }
}
