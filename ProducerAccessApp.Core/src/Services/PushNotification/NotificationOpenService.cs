/*
 * Handles a notification payload being opened. A null payload is ignored. Otherwise the JSON is
 * parsed as a NotificationType and the app navigates to the accounts screen. The parsed value does
 * not choose the destination, so parsing only gates the navigation. A parse error or a navigation
 * error is logged together with the raw payload instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Platform;
using ProducerAccessApp.Core.Models.PushNotification;
using ProducerAccessApp.Core.ViewModels.Skt;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public class NotificationOpenService : INotificationOpenService
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxJsonConverter _jsonConverter;
        private readonly IMvxLog _log;

        public NotificationOpenService(IMvxNavigationService navigationService, IMvxJsonConverter jsonConverter, IMvxLogProvider logProvider)
        {
            _navigationService = navigationService;
            _jsonConverter = jsonConverter;
            _log = logProvider.GetLogFor<NotificationOpenService>();
        }

        public async Task ProcessNotificationDataAsync(string notificationJsonData)
        {
            if (notificationJsonData == null)
                return;

            try
            {
                // The result is discarded. Only a parse exception matters, because it skips the
                // navigation below.
                _jsonConverter.DeserializeObject<NotificationType>(notificationJsonData);
                await DefaultNotificationOpen();
            }
            catch (Exception e)
            {
                // The raw payload is written to the log, so a failing notification can be
                // inspected.
                _log.ErrorException("error reading json data {0}", e, notificationJsonData);
            }
        }

        private Task DefaultNotificationOpen()
        {
            // when no managed handler exists, just open accounts screen
            return _navigationService.Navigate<AccountsViewModel>();
        }
    }
}
