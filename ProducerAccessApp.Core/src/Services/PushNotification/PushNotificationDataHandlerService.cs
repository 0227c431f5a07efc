/*
 * Receives notification payload data and reports it as handled. A null payload returns true at
 * once. Otherwise the JSON is parsed as a NotificationType and any parse error is logged with the
 * payload. The parsed value is not used and nothing is sent through the injected messenger.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Models.PushNotification;
using ProducerAccessApp.Core.ViewModels.Skt;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public class PushNotificationDataHandlerService : IPushNotificationDataHandlerService
    {
        private readonly IMvxMessenger _messenger;
        private readonly IMvxJsonConverter _jsonConverter;
        private readonly IMvxLog _log;

        public PushNotificationDataHandlerService(IMvxMessenger messenger, IMvxJsonConverter jsonConverter, IMvxLogProvider logProvider)
        {
            _messenger = messenger;
            _jsonConverter = jsonConverter;
            _log = logProvider.GetLogFor<PushNotificationDataHandlerService>();
        }

        public Task<bool> ProcessNotificationDataAsync(string notificationJsonData)
        {
            if (notificationJsonData == null)
                return Task.FromResult(true);

            try
            {
                _jsonConverter.DeserializeObject<NotificationType>(notificationJsonData);
            }
            catch (Exception e)
            {
                _log.ErrorException("error processing json data {0}", e, notificationJsonData);
            }
            // True is also returned after a parse error, so callers cannot tell a bad payload from
            // a good one.
            return Task.FromResult(true);
        }
    }
}
