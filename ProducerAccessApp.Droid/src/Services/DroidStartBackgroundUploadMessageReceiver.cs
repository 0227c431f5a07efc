/*
 * Connects the core messenger to Android: once Start subscribes, each StartBackgroundUploadMessage
 * calls BackgroundUploadService.SetUploadAlarm with the application context, which does nothing
 * while an alarm is already set.
 */
using MvvmCross.Platform.Droid;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;

namespace ProducerAccessApp.Droid.Services
{
    public class DroidStartBackgroundUploadMessageReceiver : IStartBackgroundUploadMessageReceiver
    {
        private readonly IMvxAndroidGlobals _androidGlobals;
        private readonly IMvxMessenger _messenger;

        private MvxSubscriptionToken _subscriptionToken;

        public DroidStartBackgroundUploadMessageReceiver(IMvxAndroidGlobals androidGlobals, IMvxMessenger messenger)
        {
            _androidGlobals = androidGlobals;
            _messenger = messenger;
        }

        public void Start()
        {
            // The token is kept in a field because MvvmCross messenger subscriptions are weak by
            // default and end once their token is collected.
            _subscriptionToken = _messenger.Subscribe<StartBackgroundUploadMessage>(OnBackgroundUploadItemAddedMessageReceived);
        }

        private void OnBackgroundUploadItemAddedMessageReceived(StartBackgroundUploadMessage message)
        {
            BackgroundUploadService.SetUploadAlarm(_androidGlobals.ApplicationContext);
        }
    }
}
