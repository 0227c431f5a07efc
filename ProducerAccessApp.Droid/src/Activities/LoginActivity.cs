using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using IdentityModel.OidcClient.WebView;
using MvvmCross.Droid.Support.V7.AppCompat;
using ProducerAccessApp.Core.ViewModels;

namespace ProducerAccessApp.Droid.Activities
{
    /// <summary>
    /// Login screen: the button runs LoginCommand, ErrorMessage shows below it, and the sign-in page
    /// opens in a web view on this screen.
    /// </summary>
    [Activity(Label = "Producer Access", Theme = "@style/AppTheme")]
    public class LoginActivity : MvxAppCompatActivity<LoginViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_login);
            ViewModel.WebView = new LoginWebView(this, FindViewById<FrameLayout>(Resource.Id.login_webview_frame));
        }
    }

    /// <summary>
    /// Shows the start URL in a WebView and ends, with the full URL, when the page is sent to the end
    /// URL (the redirect URI); the web view is then removed.
    /// </summary>
    internal class LoginWebView : IWebView
    {
        private readonly Activity _activity;
        private readonly FrameLayout _frame;

        public LoginWebView(Activity activity, FrameLayout frame)
        {
            _activity = activity;
            _frame = frame;
        }

        public Task<InvokeResult> InvokeAsync(InvokeOptions options)
        {
            var result = new TaskCompletionSource<InvokeResult>();
            _activity.RunOnUiThread(() =>
            {
                var webView = new WebView(_activity);
                webView.Settings.JavaScriptEnabled = true;
                webView.SetWebViewClient(new RedirectWebViewClient(options.EndUrl, url =>
                {
                    _frame.RemoveView(webView);
                    result.TrySetResult(new InvokeResult { ResultType = InvokeResultType.Success, Response = url });
                }));
                _frame.AddView(webView);
                webView.LoadUrl(options.StartUrl);
            });
            return result.Task;
        }

        private class RedirectWebViewClient : WebViewClient
        {
            private readonly string _endUrl;
            private readonly Action<string> _redirected;

            public RedirectWebViewClient(string endUrl, Action<string> redirected)
            {
                _endUrl = endUrl;
                _redirected = redirected;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url == null || !url.StartsWith(_endUrl, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                _redirected(url);
                return true;
            }
        }
    }
}
