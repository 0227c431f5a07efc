/*
 * Loads the current producer's signature requests into an observable collection and reloads it
 * whenever a RefreshSignatureRequestListMessage arrives. Initialize and the message both go
 * through Refresh, which fetches the producer and its requests, replaces the collection's contents
 * and marks initialization complete. Selecting a row navigates to the signing view model with that
 * request.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MemberAccess.Core.Models.Documents;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Documents;

namespace ProducerAccessApp.Core.ViewModels.Documents
{
    /// <summary>
    /// Lists the current producer's signature requests; a tap opens the request's signing page.
    /// </summary>
    public class SignatureRequestsViewModel : BaseOnlineViewModel
    {
        readonly ISignatureRequestService _signatureRequestService;
        readonly IProducersService _producersService;
        readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Kept so the weak subscription lives as long as this view model.
        /// </summary>
        readonly MvxSubscriptionToken _subscriptionToken;

        MvxAsyncCommand<SignatureRequest> _signatureRequestSelectedCommand;

        public MvxObservableCollection<SignatureRequest> SignatureRequests { get; } = new MvxObservableCollection<SignatureRequest>();

        public SignatureRequestsViewModel(ISignatureRequestService signatureRequestService, IProducersService producersService,
            IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            _signatureRequestService = signatureRequestService;
            _producersService = producersService;
            _navigationService = navigationService;
            // The handler is an async lambda. Publish does not wait for the reload, and two
            // messages close together can run two Refreshes at once.
            _subscriptionToken = messenger.Subscribe<RefreshSignatureRequestListMessage>(async message => await Refresh());
        }

        public override Task Initialize()
        {
            return Refresh();
        }

        public ICommand SignatureRequestSelectedCommand
        {
            get
            {
                // Built on first read and reused. Each tap navigates with the tapped request as
                // the signing page's Prepare parameter.
                _signatureRequestSelectedCommand = _signatureRequestSelectedCommand ?? new MvxAsyncCommand<SignatureRequest>(
                    request => _navigationService.Navigate<SignatureRequestViewModel, SignatureRequest>(request));
                return _signatureRequestSelectedCommand;
            }
        }

        private async Task Refresh()
        {
            // The producer is looked up on every refresh, so a change of current producer shows on
            // the next reload.
            var producer = await _producersService.GetCurrentProducerAsync();
            var requests = await _signatureRequestService.GetSignatureRequestsAsync(producer.ProducerId);
            // Cleared only after both awaits finish, so the old list stays visible while loading.
            // A null result leaves the list empty.
            SignatureRequests.Clear();
            if (requests != null)
                SignatureRequests.AddRange(requests);
            // Set after the list is filled, so the loading state ends only once data is in place.
            InitializationComplete = true;
        }
    }
}
