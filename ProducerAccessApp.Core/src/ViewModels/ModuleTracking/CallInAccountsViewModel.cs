/*
 * Lists the current producer's call-in accounts and opens AddCallInViewModel for the account the
 * user picks. The list is loaded in Initialize, reloaded by RefreshCommand, and reloaded again
 * whenever a CallInUploadedMessage is published after a completed upload. All three paths go
 * through Refresh, which does nothing when there is no current producer.
 */
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.ModuleTracking;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.ModuleTracking;
using System.Threading.Tasks;
using System.Windows.Input;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Messages;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Parameters;

namespace ProducerAccessApp.Core.ViewModels.ModuleTracking
{
    public class CallInAccountsViewModel : BaseOnlineViewModel
    {
        private readonly ICallInService _callInService;
        private readonly IProducersService _producersService;
        /// <summary>
        /// Kept in a field because an MvvmCross messenger subscription lasts only while its token
        /// is referenced; losing it would end the reload on upload.
        /// </summary>
        private readonly MvxSubscriptionToken _subscriptionToken;
        private  readonly IMvxNavigationService _navigationService;
        private Producer _currentProducer;
        private MvxAsyncCommand<CallInAccount> _accountSelectedCommand;
        private bool _isRefreshing;
        private MvxAsyncCommand _refreshCommand;

        public CallInAccountsViewModel(IProducersService producersService, ICallInService callInService, IMvxMessenger messenger, IMvxNavigationService navigationService)
        {
            _producersService = producersService;
            _callInService = callInService;
            _navigationService = navigationService;
            _subscriptionToken=messenger.Subscribe<CallInUploadedMessage>(OnCallInUploaded);
            CallInAccounts = new MvxObservableCollection<CallInAccount>();
        }

        public override async Task Initialize()
        {
            _currentProducer = await _producersService.GetCurrentProducerAsync();
            // With no current producer the list stays empty, yet initialization is still marked
            // complete.
            if (_currentProducer!=null)
            {
                await Refresh();
            }
            InitializationComplete = true;
        }

        public MvxObservableCollection<CallInAccount> CallInAccounts { get; private set; }

        public ICommand CallInAccountSelectedCommand
        {
            get
            {
                _accountSelectedCommand = _accountSelectedCommand ?? new MvxAsyncCommand<CallInAccount>(CallInSelectedAction);
                return _accountSelectedCommand;
            }
        }

        /// <summary>
        /// Only the account id is passed, and AddCallInViewModel loads the account itself from the
        /// service.
        /// </summary>
        private async Task CallInSelectedAction(CallInAccount account)
        {
            await _navigationService.Navigate<AddCallInViewModel, AccountParameter>(new AccountParameter
            {
                AccountId = account.AccountId
            });
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(Refresh);
                return _refreshCommand;
            }
        }
        /// <summary>
        /// IsRefreshing is reset in finally, so a failed fetch does not leave the indicator on; the
        /// exception still propagates to the caller.
        /// </summary>
        private async Task Refresh()
        {
            IsRefreshing = true;
            try
            {
                if (_currentProducer != null)
                {
                    var callInAccounts = await _callInService.GetCallInAccountsAsync(_currentProducer.ProducerId);
                    // Cleared once the fetch returns, so overlapping refreshes don't both add theirs and a
                    // failed fetch keeps the list; a null result leaves it empty.
                    CallInAccounts.Clear();
                    if (callInAccounts != null)
                    {
                        CallInAccounts.AddRange(callInAccounts);
                    }
                }
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The empty catch keeps a failed refresh from escaping this async void handler. The
        /// message's AccountId is not read; the whole list is reloaded instead.
        /// </summary>
        private async void OnCallInUploaded(CallInUploadedMessage message)
        {
            try
            {
                await Refresh();
            }
            catch 
            {
            }
        }
    }
}
