/*
 * Lists the available producers and lets the user switch the current one. Initialize fills the
 * collection from the producers service and marks the current producer. Picking one saves it,
 * tells the menu to reload, closes this page, clears the back stack and opens Accounts for the new
 * producer.
 */
using MemberAccess.Core.Models;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.ViewModels.Skt;
using System.Windows.Input;

namespace ProducerAccessApp.Core.ViewModels
{
	public class ProducersViewModel : BaseOnlineViewModel
	{
		readonly IProducersService _producersService;
        readonly IMvxNavigationService _navigationService;
		readonly IMvxMessenger _messenger;
		Producer _currentProducer;
		MvxAsyncCommand<Producer> _producerSelectedCommand;

		public ProducersViewModel(
            IProducersService producersService,
            IMvxNavigationService navigationService,
			IMvxMessenger messenger)
		{
			_producersService = producersService;
            _navigationService = navigationService;
			_messenger = messenger;

			Producers = new MvxObservableCollection<Producer>();
		}

		public override async System.Threading.Tasks.Task Initialize()
		{
			var producers = await _producersService.GetProducersAsync(false);
			// A null result keeps whatever the list already held; a non-null result replaces it
			// entirely.
			if (producers != null)
			{
				Producers.Clear();
				Producers.AddRange(producers);
			}

			CurrentProducer = await _producersService.GetCurrentProducerAsync();
		}

		public Producer CurrentProducer
		{
			get { return _currentProducer; }
			set { SetProperty(ref _currentProducer, value); }
		}

		public MvxObservableCollection<Producer> Producers
		{
			get;
			private set;
		}

		public ICommand ProducerSelectedCommand
		{
			get
			{
				_producerSelectedCommand = _producerSelectedCommand
					?? new MvxAsyncCommand<Producer>(SelectProducerAsync);
				return _producerSelectedCommand;
			}
		}

		async System.Threading.Tasks.Task SelectProducerAsync(Producer producer)
		{
			// Saved before the refresh message is published, so the menu reads the new producer
			// when it reloads.
			await _producersService.SetCurrentProducerAsync(producer);
			_messenger.Publish(new RefreshMenuMessage(this));

			// This page is closed before the back stack hint and the Accounts navigation, in that
			// order.
			await _navigationService.Close(this);
            _navigationService.ChangePresentation(new PresentationHints.ClearBackStackHint()
            {
                StopAtFirstView = false
            });
            await _navigationService.Navigate<AccountsViewModel>();
		}
	}
}
