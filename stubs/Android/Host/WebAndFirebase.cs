// Stand-in for Android.Webkit (WebView, WebViewClient) and Firebase (instance id and
// messaging services). The WebView fetches pages over HTTP itself and hands every redirect to its client's
// ShouldOverrideUrlLoading, so an app sees a sign-in page send it to its redirect URI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Util;
using Stubs.Android;

namespace Android.Webkit
{
    /// <summary>
    /// A web view: LoadUrl GETs the page (cookies kept) without following redirects itself: each 3xx Location
    /// goes to the client's ShouldOverrideUrlLoading (true stops there); OnPageStarted/OnPageFinished frame
    /// each page, OnReceivedError tells a failure. Url, Title and PageText tell what is shown.
    /// </summary>
    public class WebView : Android.Views.View
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer(), UseCookies = true });
        WebViewClient _client = new WebViewClient();
        int _load;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Title { get; private set; }
        /// <summary>The page's text without markup (stand-in).</summary>
        public string PageText { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void LoadUrl(string url)
        {
            if (!string.IsNullOrEmpty(url)) _ = Load(url, ++_load);
        }

        async System.Threading.Tasks.Task Load(string url, int load)
        {
            for (int hops = 0; hops < 20 && load == _load; hops++)
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    Fail(url, "net::ERR_UNKNOWN_URL_SCHEME");
                    return;
                }
                Url = url;
                _client.OnPageStarted(this, url, null);
                HttpResponseMessage response;
                string html;
                try
                {
                    // Each page is only fetched with a plain HTTP GET and its text pulled out;
                    // nothing is rendered and no scripts, images or styles on the page are loaded,
                    // unlike Android's WebView.
                    response = await Http.GetAsync(url);
                    html = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    if (load == _load) Fail(url, e.Message);
                    return;
                }
                if (load != _load) return;
                int status = (int)response.StatusCode;
                if (status >= 300 && status < 400 && response.Headers.Location != null)
                {
                    var location = response.Headers.Location;
                    url = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location.OriginalString).ToString();
                    if (_client.ShouldOverrideUrlLoading(this, new WebResourceRequest(url))) return;
                    continue;
                }
                Title = WebUtility.HtmlDecode(Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value.Trim());
                var body = Regex.Replace(html, @"<(script|style|title)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                PageText = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body, "<[^>]+>", " "), @"\s+", " ").Trim());
                _client.OnPageFinished(this, url);
                return;
            }
        }

        void Fail(string url, string description)
        {
            Url = url; Title = null; PageText = "Web page not available: " + description;
            _client.OnReceivedError(this, new WebResourceRequest(url), new WebResourceError(description));
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// Only stored in this stub: no script ever runs whatever its value, whereas Android's
        /// WebView runs page JavaScript when it is true.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url) { Url = Android.Net.Uri.Parse(url); }
        public Android.Net.Uri Url { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        public WebResourceError(string description) { Description = description; }
        public string Description { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    }
}

namespace Firebase.Iid
{
    /// <summary>The app's Firebase token; the console's `token t` sets it.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        volatile string _token;
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        /// <summary>
        /// The setter exists only in this stub; Firebase's FirebaseInstanceId exposes the token for
        /// reading and obtains it itself.
        /// </summary>
        public string Token { get => _token; set => _token = value; }
    }

    /// <summary>Told by the console's `token t` (OnTokenRefresh).</summary>
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
        public override IBinder OnBind(Intent intent) => null;
    }
}

namespace Firebase.Messaging
{
    /// <summary>Receives the console's `push` (OnMessageReceived).</summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public override IBinder OnBind(Intent intent) => null;
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        /// <summary>A message; with no title and no body it is data only (GetNotification() is null).</summary>
        public RemoteMessage(string title, string body, IDictionary<string, string> data)
        {
            if (title != null || body != null) _notification = new Notification(title, body);
            Data = data ?? new Dictionary<string, string>();
        }

        public Notification GetNotification() => _notification;
        public IDictionary<string, string> Data { get; }

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }
}
