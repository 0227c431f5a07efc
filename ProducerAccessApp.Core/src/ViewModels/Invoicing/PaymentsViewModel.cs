/*
 * Loads the current producer once, then fetches that producer's payments into an observable
 * collection that the view shows. Initialize sets the producer before the first Refresh, and the
 * refresh command later reruns the same Refresh.
 */
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.Invoicing;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Invoicing;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ProducerAccessApp.Core.ViewModels.Invoicing
{
    public class PaymentsViewModel : BaseOnlineViewModel
    {
        Producer _currentProducer;
        readonly IPaymentsService _paymentsService;
        readonly IProducersService _producersService;

        public PaymentsViewModel(IProducersService producersService, IPaymentsService paymentsService) :
            base()
        {
            _producersService = producersService;

            _paymentsService = paymentsService;

            // Payments is never replaced after this; Refresh clears and refills this same
            // instance.
            Payments = new MvxObservableCollection<PaymentInfo>();
        }

        public override async Task Initialize()
        {
            // Refresh reads ProducerId from this field, so it must be set before any refresh runs.
            _currentProducer = await _producersService.GetCurrentProducerAsync();

            await Refresh();

            // Set only after the first fetch finishes; if it throws, this stays false.
            InitializationComplete = true;
        }

        #region Properties

        public MvxObservableCollection<PaymentInfo> Payments { get; private set; }

        bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        MvxAsyncCommand _refreshCommand;

        public ICommand RefreshCommand
        {
            get
            {
                // Built on first access and cached, so every caller gets the same command.
                _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(Refresh);
                return _refreshCommand;
            }
        }

        #endregion

        private async Task Refresh()
        {
            // The flag drives the pull-to-refresh indicator; it is set back to false whether or not
            // the fetch succeeds.
            IsRefreshing = true;
            try
            {
                var allPayments = await _paymentsService.GetPaymentsAsync(_currentProducer.ProducerId);

                // If the fetch throws, this is never reached and the previous list stays in place.
                Payments.Clear();
                Payments.AddRange(allPayments);
            }
            finally
            {
                IsRefreshing = false;
            }

        }
    }
}
