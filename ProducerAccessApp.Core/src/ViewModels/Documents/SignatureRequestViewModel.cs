/*
 * State of the signing page. Prepare takes the request passed by navigation and exposes its widget
 * address for the view to load. The view calls SendRefreshSignatureRequestListMessage so that list
 * screens subscribed to the message reload.
 */
using MemberAccess.Core.Models.Documents;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;

namespace ProducerAccessApp.Core.ViewModels.Documents
{
    /// <summary>
    /// The signing page of one request.
    /// </summary>
    public class SignatureRequestViewModel : MvxViewModel<SignatureRequest>
    {
        readonly IMvxMessenger _messenger;
        string _widgetUrl;

        public SignatureRequestViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;
        }

        public override void Prepare(SignatureRequest parameter)
        {
            // Runs when navigation hands the request over, before Initialize.
            WidgetUrl = parameter.WidgetUrl;
        }

        public string WidgetUrl
        {
            get { return _widgetUrl; }
            set { SetProperty(ref _widgetUrl, value); }
        }

        /// <summary>
        /// Goes through the messenger rather than a direct call, so any subscribed list reloads
        /// without this view model holding a reference to it.
        /// </summary>
        public void SendRefreshSignatureRequestListMessage()
        {
            _messenger.Publish(new RefreshSignatureRequestListMessage(this));
        }
    }
}
