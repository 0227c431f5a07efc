/*
 * Builds the side menu from the logged-in user and the current producer. Initialize reads the
 * login token for the user name and the producer service for the producer's name, tax id digits
 * and flags, then rebuilds MenuItems. A RefreshMenuMessage, such as the one ProducersViewModel
 * publishes after the producer changes, reruns Initialize so the header and items follow the new
 * selection. Each command is created on first access and reused. Selecting an item navigates to
 * the view model type stored on it.
 */
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Security;
using System.Threading.Tasks;
using ProducerAccessApp.Core.Services;
using MemberAccess.Core.Models;
using ProducerAccessApp.Core.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using ProducerAccessApp.Core.ViewModels.Skt;
using System;
using ProducerAccessApp.Core.ViewModels.ModuleTracking;
using ProducerAccessApp.Core.ViewModels.Invoicing;
using ProducerAccessApp.Core.ViewModels.Documents;
using ProducerAccessApp.Core.ViewModels.Settings;
using ProducerAccessApp.Core.Security.Models;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;
using MvvmCross.Platform.Logging;

namespace ProducerAccessApp.Core.ViewModels
{
	public class MenuViewModel : MvxViewModel
	{
		readonly ISecurityService _securityService;
		readonly IProducersService _producerService;
		readonly IMvxNavigationService _navigationService;
		/// <summary>
		/// MvvmCross messenger subscriptions are weak by default, so the token is kept in a field
		/// to keep the refresh subscription alive.
		/// </summary>
		readonly MvxSubscriptionToken _subscriptionToken;
		readonly IMvxLog _logger;

		string _userName;
		string _producerName;
		string _producerTaxIdLastFour;

		public MenuViewModel(
			ISecurityService securityService,
			IProducersService producersService,
			IMvxNavigationService navigationService,
			IMvxLogProvider logProvider,
			IMvxMessenger messenger)
		{
			_securityService = securityService;
			_producerService = producersService;
			_navigationService = navigationService;
			_logger = logProvider.GetLogFor<MenuViewModel>();
			_subscriptionToken = messenger.Subscribe<RefreshMenuMessage>(OnRefreshMessageReceived);
			MenuItems = new MvxObservableCollection<MenuItem>();
		}

		public override async Task Initialize()
		{
			// Loads the user first, then the producer; an exception from either stops the menu
			// rebuild.
			LoginToken loginToken = await _securityService.GetLoginTokenAsync();
			UserName = loginToken.GetUserName();

			Producer producer = await _producerService.GetCurrentProducerAsync();
			ProducerName = producer.Name;
			ProducerTaxIdLastFour = producer.TaxIdLastFour;

			InitializeMenu(producer);
		}

		/// <summary>
		/// Async void handler, so failures from Initialize are caught and logged rather than lost
		/// or thrown on the messenger's thread.
		/// </summary>
		async void OnRefreshMessageReceived(RefreshMenuMessage message)
		{
			try
			{
				await Initialize();
			}
			catch (Exception e)
			{
				_logger.ErrorException("error refreshing menu", e);
			}
		}

		public string UserName
		{
			get { return _userName; }
			private set { SetProperty(ref _userName, value); }
		}

		public string ProducerName
		{
			get { return _producerName; }
			private set { SetProperty(ref _producerName, value); }
		}

		ICommand _showSettingsCommand;
		public ICommand ShowSettingsCommand
		{
			get
			{
				// Created once and cached, so bindings keep getting the same command instance.
				_showSettingsCommand = _showSettingsCommand
					?? new MvxAsyncCommand(ShowSettings);
				return _showSettingsCommand;
			}
		}
		Task ShowSettings()
		{
			return _navigationService.Navigate<SettingsViewModel>();
		}

		public string ProducerTaxIdLastFour
		{
			get { return _producerTaxIdLastFour; }
			private set { SetProperty(ref _producerTaxIdLastFour, value); }
		}

		MvxAsyncCommand _showProducerListCommand;

		public ICommand ShowProducerListCommand
		{
			get
			{
				_showProducerListCommand = _showProducerListCommand ?? new MvxAsyncCommand(ShowProducerList);
				return _showProducerListCommand;
			}
		}

		Task ShowProducerList()
		{
			return _navigationService.Navigate<ProducersViewModel>();
		}

		public ObservableCollection<MenuItem> MenuItems { get; private set; }

		MvxAsyncCommand<MenuItem> _itemSelectedCommand;

		public ICommand ItemSelectedCommand
		{
			get
			{
				_itemSelectedCommand = _itemSelectedCommand ??
					new MvxAsyncCommand<MenuItem>(MenuAction);
				return _itemSelectedCommand;
			}
		}

		public Task MenuAction(MenuItem item)
		{
			// Navigates to whatever type the item holds, so each item must carry a navigable view
			// model type.
			return _navigationService.Navigate(item.ViewModelType);
		}

		/// <summary>
		/// Item order is fixed: Accounts, then optional Modules and AddModules, then Statements,
		/// CheckRegister and Signatures. AddModules shows only when ShowModuleInfo is also true; for example
		/// ShowModuleInfo false with AllowModuleCallIn true gives four items.
		/// </summary>
		private void InitializeMenu(Producer producer)
		{
			// Cleared first because each refresh reruns this, and without it a second set of items
			// would be appended.
			MenuItems.Clear();

			MenuItems.Add(new MenuItem
			{
				ItemType = MenuItem.MenuItemType.Accounts,
				ViewModelType = typeof(AccountsViewModel)
			});

			if (producer.ShowModuleInfo)
			{
				MenuItems.Add(new MenuItem
				{
					ItemType = MenuItem.MenuItemType.Modules,
					ViewModelType = typeof(ModuleInfoViewModel)
				});
				// Nested inside the ShowModuleInfo check, so call-in access alone never adds this
				// item.
				if (producer.AllowModuleCallIn)
				{
					MenuItems.Add(new MenuItem
					{
						ItemType = MenuItem.MenuItemType.AddModules,
						ViewModelType = typeof(CallInAccountsViewModel)
					});
				}
			}

			MenuItems.Add(new MenuItem
			{
				ItemType = MenuItem.MenuItemType.Statements,
				ViewModelType = typeof(StatementsViewModel)
			});


			MenuItems.Add(new MenuItem
			{
				ItemType = MenuItem.MenuItemType.CheckRegister,
				ViewModelType = typeof(PaymentsViewModel)
			});

			MenuItems.Add(new MenuItem
			{
				ItemType = MenuItem.MenuItemType.Signatures,
				ViewModelType = typeof(SignatureRequestsViewModel)
			});
		}
	}
}
