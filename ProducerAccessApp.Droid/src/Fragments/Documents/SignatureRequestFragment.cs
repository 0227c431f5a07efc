/*
 * Shows the view model's WidgetUrl in an embedded WebView with JavaScript on, and keeps one
 * WebView alive while the fragment's view is torn down and rebuilt. The fragment is retained.
 * OnCreateView builds the WebView and its binding only on the first call and otherwise re-attaches
 * the cached one. OnDestroyView detaches it from the old frame so it can be added to the next. On
 * detach, the view model is asked to send its refresh message for the signature request list.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.Documents;
using System;

namespace ProducerAccessApp.Droid.Fragments.Documents
{

    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class SignatureRequestFragment : BaseFragment<SignatureRequestViewModel>
    {
        /// <summary>
        /// Created once and kept for the fragment's lifetime. It is reused when the view is
        /// rebuilt, so the loaded page and its session survive.
        /// </summary>
        private WebView _webView;

        /// <summary>
        /// Looked up again in each OnCreateView, because the layout is inflated anew each time.
        /// </summary>
        private FrameLayout _webViewFrame;

        protected override int FragmentLayoutId => Resource.Layout.fragment_signature_request;

        protected override string Title => GetString(Resource.String.shared_title_for_signing);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // cache this fragment, important in keep browser session alive between navigation with embedded DocuSign views.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _webViewFrame = (FrameLayout)view.FindViewById(Resource.Id.webview_frame);

            // Create web view only once. 
            // and display cached web view after this 
            if (_webView == null)
            {

                _webView = new WebView(Context);

                // A plain WebViewClient keeps link navigation inside this WebView instead of
                // handing URLs to another app.
                _webView.SetWebViewClient(new WebViewClient());

                _webView.Settings.JavaScriptEnabled = true;

                // The binding is created only along with the first WebView. Its target is this
                // fragment, whose WebViewUrl setter loads each new WidgetUrl.
                var set = this.CreateBindingSet<SignatureRequestFragment, SignatureRequestViewModel>();

                set.Bind(this)
                   .For(f => f.WebViewUrl)
                   .To(vm => vm.WidgetUrl);

                set.Apply();

                _webViewFrame.AddView(_webView);
            }
            else
            {
                // A view can have only one parent. Adding it here works because OnDestroyView
                // removed it from the previous frame.
                _webViewFrame.AddView(_webView);
                _webView.Invalidate();

            }

            return view;
        }

        public override void OnDestroyView()
        {
            // Must run before the old layout is dropped; otherwise the WebView would still have a
            // parent and the next AddView would fail.
            _webViewFrame.RemoveView(_webView);

            base.OnDestroyView();
        }

        public override void OnDetach()
        {
            base.OnDetach();

            // Runs each time the fragment detaches from its activity, after the base handling.
            ViewModel.SendRefreshSignatureRequestListMessage();
        }

        public string WebViewUrl
        {
            get { return _webView.Url; }
            // Each value pushed by the binding triggers a fresh LoadUrl. The getter reports the
            // WebView's current URL, which can differ from WidgetUrl after in-page navigation.
            set
            {
                _webView.LoadUrl(value);
            }
        }
    }
}
