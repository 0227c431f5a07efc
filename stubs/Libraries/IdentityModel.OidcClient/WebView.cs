// Replacement for IdentityModel.OidcClient 1.x's web view abstraction (stand-in, see README): the app
// hands over an IWebView that shows StartUrl and ends with the URL it was sent to once it reaches EndUrl.
using System.Threading.Tasks;

namespace IdentityModel.OidcClient.WebView
{
    public interface IWebView
    {
        Task<InvokeResult> InvokeAsync(InvokeOptions options);
    }

    public class InvokeOptions
    {
        public InvokeOptions(string startUrl, string endUrl)
        {
            StartUrl = startUrl;
            EndUrl = endUrl;
        }

        public string StartUrl { get; }
        public string EndUrl { get; }
    }

    public enum InvokeResultType
    {
        Success,
        HttpError,
        UserCancel,
        Timeout,
        UnknownError
    }

    public class InvokeResult
    {
        public InvokeResultType ResultType { get; set; }
        /// <summary>On success, the full URL the page was redirected to (EndUrl with its query).</summary>
        public string Response { get; set; }
        public string Error { get; set; }
    }
}
