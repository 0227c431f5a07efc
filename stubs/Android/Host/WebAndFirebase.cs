// Stand-in for Android.Webkit (WebView, WebViewClient, CookieManager) and Firebase (instance id and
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
    /// each page. Url, Title and PageText tell what is shown.
    /// </summary>
    public class WebView : Android.Views.View
    {
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Cookies, UseCookies = true });
        WebViewClient _client = new WebViewClient();
        readonly List<string> _history = new List<string>();
        int _load;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string Title { get; private set; }
        /// <summary>The page's text without markup (stand-in).</summary>
        public string PageText { get; private set; }
        public int Progress { get; private set; } = 100;
        public WebViewClient WebViewClient => _client;

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) { }
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { }
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);
        public void LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return;
            OriginalUrl = url;
            _ = Load(url, ++_load);
        }
        public void Reload() { if (Url != null) LoadUrl(Url); }
        public void StopLoading() => _load++;
        public bool CanGoBack() => _history.Count > 1;
        public void GoBack() { if (CanGoBack()) { _history.RemoveAt(_history.Count - 1); var u = _history[^1]; _history.RemoveAt(_history.Count - 1); LoadUrl(u); } }
        public void ClearHistory() => _history.Clear();
        public void ClearCache(bool includeDiskFiles) { }
        public void Destroy() => _load++;
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue(new Java.Lang.String("null"));
        public void LoadData(string data, string mimeType, string encoding) => Show("about:blank", data);
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Show(baseUrl ?? "about:blank", data);

        void Show(string url, string html)
        {
            Url = url;
            Title = WebUtility.HtmlDecode(Regex.Match(html ?? "", @"<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value.Trim());
            var body = Regex.Replace(html ?? "", @"<(script|style|title)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            PageText = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body, "<[^>]+>", " "), @"\s+", " ").Trim());
        }

        async System.Threading.Tasks.Task Load(string url, int load)
        {
            Progress = 0;
            for (int hops = 0; hops < 20 && load == _load; hops++)
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    Fail(url, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME");
                    return;
                }
                Url = url;
                _client.OnPageStarted(this, url, null);
                HttpResponseMessage response;
                string html;
                try
                {
                    response = await Http.GetAsync(url);
                    html = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    if (load == _load) Fail(url, ClientError.Connect, e.Message);
                    return;
                }
                if (load != _load) return;
                int status = (int)response.StatusCode;
                if (status >= 300 && status < 400 && response.Headers.Location != null)
                {
                    var next = new Uri(new Uri(url), response.Headers.Location).ToString();
                    if (!response.Headers.Location.IsAbsoluteUri) next = new Uri(new Uri(url), response.Headers.Location.OriginalString).ToString();
                    else next = response.Headers.Location.OriginalString;
                    if (_client.ShouldOverrideUrlLoading(this, new WebResourceRequest(next))) { Progress = 100; return; }
                    url = next;
                    continue;
                }
                Show(url, html);
                _history.Add(url);
                Progress = 100;
                if (status >= 400) _client.OnReceivedHttpError(this, new WebResourceRequest(url), new WebResourceResponse(status, response.ReasonPhrase));
                _client.OnPageFinished(this, url);
                return;
            }
        }

        void Fail(string url, ClientError error, string description)
        {
            Url = url; Title = null; PageText = "Web page not available: " + description; Progress = 100;
            _client.OnReceivedError(this, new WebResourceRequest(url), new WebResourceError(error, description));
            _client.OnReceivedError(this, error, description, url);
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool SaveFormData { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 8.0; Stand-in) AppleWebKit/537.36";
        public CacheModes CacheMode { get; set; }
        public void SetSupportZoom(bool support) { }
        public void SetAppCacheEnabled(bool flag) { }
    }

    public enum CacheModes { Default = -1, NoCache = 2, CacheElseNetwork = 1, CacheOnly = 3 }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, UnsupportedScheme = -10 }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
        bool IsForMainFrame { get; }
        bool IsRedirect { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url) { Url = Android.Net.Uri.Parse(url); }
        public Android.Net.Uri Url { get; }
        public string Method => "GET";
        public bool IsForMainFrame => true;
        public bool IsRedirect => true;
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public class WebResourceError : Java.Lang.Object
    {
        public WebResourceError(ClientError errorCode, string description) { ErrorCode = errorCode; Description = new Java.Lang.String(description); }
        public ClientError ErrorCode { get; }
        public Java.Lang.ICharSequence Description { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(int statusCode, string reasonPhrase) { StatusCode = statusCode; ReasonPhrase = reasonPhrase; }
        public int StatusCode { get; }
        public string ReasonPhrase { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

    public class CookieManager : Java.Lang.Object
    {
        internal static CookieContainer Cookies { get; private set; } = new CookieContainer();
        public static CookieManager Instance { get; } = new CookieManager();
        public void SetAcceptCookie(bool accept) { }
        public void RemoveAllCookies(IValueCallback callback) { Cookies.GetAllCookies().ToList().ForEach(c => c.Expired = true); callback?.OnReceiveValue(new Java.Lang.String("true")); }
        public void RemoveAllCookie() => RemoveAllCookies(null);
        public void Flush() { }
        public string GetCookie(string url) => Cookies.GetCookieHeader(new Uri(url));
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; } = new FirebaseApp();
        public static FirebaseApp InitializeApp(Context context) => Instance;
    }
}

namespace Firebase.Iid
{
    /// <summary>The app's Firebase token; the console's `token t` sets it.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        volatile string _token;
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get => _token; set => _token = value; }
        public string Id => "stand-in-instance";
        public string GetToken(string authorizedEntity, string scope) => Token;
        public void DeleteInstanceId() => Token = null;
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
        public virtual void OnNewToken(string token) { }
        public virtual void OnDeletedMessages() { }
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
        public string From { get; set; } = "stand-in";
        public string MessageId { get; } = Guid.NewGuid().ToString("N");

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
            public string Icon => null;
            public string Sound => null;
            public string Tag => null;
            public string ClickAction => null;
        }
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public void SubscribeToTopic(string topic) { }
        public void UnsubscribeFromTopic(string topic) { }
    }
}
