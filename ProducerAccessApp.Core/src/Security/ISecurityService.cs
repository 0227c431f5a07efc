using IdentityModel.OidcClient;
using IdentityModel.OidcClient.WebView;
using ProducerAccessApp.Core.Security.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Security
{
    /// <summary>
    /// Handles OIDC sign-in, the stored login token and HTTP clients that carry the access token.
    /// </summary>
    public interface ISecurityService
    {
        /// <summary>
        /// Builds the OIDC client options without a web view.
        /// </summary>
        Task<OidcClientOptions> GetClientOptionsAsync();
        /// <summary>
        /// Builds the OIDC client options with the given web view for showing the sign-in page.
        /// </summary>
        Task<OidcClientOptions> GetClientOptionsAsync(IWebView webview);
        ///<summary>
        /// This property is a temporary fix until we find a better platform agnostic way to display a browser from a singleton instance.
        ///</summary>
        IWebView WebView { get; set; }

        /// <summary>
        /// Logs the user into a session.
        /// </summary>
        /// <returns>A <see cref="LoginResult"/> which indicates if the process was a success.</returns>
        Task<LoginResult> LoginAsync();

        /// <summary>
        /// Checks if there is a session for the current user.
        /// </summary>
        /// <returns>true if the user is in a session; false otherwise.</returns>
        Task<bool> IsLoggedInAsync();

        /// <summary>
        /// Reads the stored login token.
        /// </summary>
        Task<LoginToken> GetLoginTokenAsync();

        /// <summary>
        /// Stores the token that later session checks and secure HTTP clients read.
        /// </summary>
        Task SetLoginTokenAsync(LoginToken token);

        /// <summary>
        /// Logs the user out of the current session.
        /// </summary>
        /// <returns>A task that is a result of the log out process.</returns>
        Task LogoutAsync();

        /// <summary>
        /// Retrieves an HttpClient that provides a valid access token in the header.
        /// </summary>
        /// <returns>A valid HttpClient</returns>
        HttpClient GetSecureHttpClient();
    }
}
