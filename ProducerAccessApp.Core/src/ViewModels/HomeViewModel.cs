/*
 * Home screen model that opens Accounts as the default page and saves the device's push token with
 * the push notification service.
 */
using MvvmCross.Core.Navigation;
using ProducerAccessApp.Core.Services.PushNotification;
using ProducerAccessApp.Core.ViewModels.Skt;
using MemberAccess.Core.Models.PushNotification;
using MvvmCross.Platform.Logging;
using System;

namespace ProducerAccessApp.Core.ViewModels
{

	public class HomeViewModel : BaseMenuViewModel
	{
		readonly IPushNotificationService _pushNotificationService;
        readonly IMvxNavigationService _navigationService;
        readonly IMvxLog _log;

		public HomeViewModel(
			IPushNotificationService pushNotificationService,
            IMvxNavigationService navigationService,
            IMvxLogProvider logProvider)
		{
			_pushNotificationService = pushNotificationService;
            _navigationService = navigationService;
            _log = logProvider.GetLogFor<HomeViewModel>();
        }

		public void ShowDefaultView()
		{
			// Not awaited; the navigation task is discarded.
			_navigationService.Navigate<AccountsViewModel>();
		}

		/// <summary>
		/// Async void because callers cannot await it, so every exception is caught here and logged
		/// instead of escaping.
		/// </summary>
		public async void UpdatePushRegistration(string pushToken, PushService pushService)
		{
			try
			{
				await _pushNotificationService.SaveRegistrationAsync(pushToken, pushService);
			}
			catch (Exception e)
			{
				// A failed save is only logged; the registration is not retried here.
				_log.ErrorException("error updating push notification registration", e);
			}
		}
	}
}
