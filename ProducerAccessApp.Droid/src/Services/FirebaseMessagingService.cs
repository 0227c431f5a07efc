/*
 * Handles incoming Firebase Cloud Messaging messages. For a message with a notification payload,
 * the data goes as a JSON string to the core IPushNotificationDataHandlerService. The message is
 * then posted as a system notification that opens HomeActivity with the same data as extras.
 * Data-only messages go to HandleDataNotification. OnCreate forces MvvmCross setup first, so Mvx
 * resolution works even when the service starts in a process where no UI has run.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Firebase.Messaging;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using ProducerAccessApp.Core.Services.PushNotification;
using ProducerAccessApp.Droid.Activities;
using Exception = System.Exception;

namespace ProducerAccessApp.Droid.Services
{
    [Service(Exported = true, Name = "com.galdeto.produceraccess.ProducerAccessApp.Droid.Services.FirebaseMessagingService"), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        private const string TAG = "FirebaseMessagingService";

        public override void OnCreate()
        {
            base.OnCreate();
            var setup = MvvmCross.Droid.Platform.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
            setup.EnsureInitialized();
        }

        public override async void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug($"{nameof(OnMessageReceived)}", "message body: " + message.GetNotification()?.Body);

            var notification = message.GetNotification();
            // A notification payload takes precedence; its data travels with it rather than
            // through HandleDataNotification.
            if (notification != null)
            {
                DisplayNotification(notification, message.Data);
            }
            else if (message.Data != null && message.Data.Count > 0)
            {
                await HandleDataNotification(message.Data);
            }
        }

        private void DisplayNotification(RemoteMessage.Notification notification, System.Collections.Generic.IDictionary<string, string> data)
        {
            HandleDisplayNotificationData(data);

            var intent = new Intent(this, typeof(HomeActivity));
            // SingleTop delivers the intent to an existing HomeActivity at the top of the task
            // instead of stacking a new one.
            intent.AddFlags(ActivityFlags.SingleTop);

            if (data != null)
            {
                foreach (var key in data.Keys)
                {
                    // Each data pair becomes a string extra, so the opened activity sees the same
                    // keys as the handler service.
                    intent.PutExtra(key, data[key]);
                }
            }

            var soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // Request code 0 with UpdateCurrent: a matching existing PendingIntent is reused with
            // its extras replaced by this message's data.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_stat_health_and_safety)
                .SetSound(soundUri)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            if (notification.Title != null)
            {
                notificationBuilder.SetContentTitle(notification.Title);
            }

            if (notification.Body != null)
            {
                notificationBuilder
                    .SetContentText(notification.Body)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(notification.Body));
            }

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            // The id is 0 every time, so each new notification replaces the one before rather than
            // adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }

        private void HandleDisplayNotificationData(System.Collections.Generic.IDictionary<string, string> notificationData)
        {
            // Skipped when there is no data or no handler is registered.
            if (notificationData != null && notificationData.Count > 0 && Mvx.CanResolve<IPushNotificationDataHandlerService>())
            {
                var notificationDataService = Mvx.Resolve<IPushNotificationDataHandlerService>();
                try
                {
                    // Example: data with a = 1 and b = 2 becomes an indented JSON object text
                    // holding the string values "1" and "2".
                    var jsonData = new JObject();
                    foreach (var key in notificationData.Keys)
                    {
                        jsonData.Add(key, notificationData[key]);
                    }

                    var dataString = jsonData.ToString();

                    // Not awaited: the catch covers synchronous failures, the continuation later ones.
                    notificationDataService.ProcessNotificationDataAsync(dataString)
                        .ContinueWith(t => Log.Error("notificationDataProcess", t.Exception.InnerException.Message), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception ex)
                {
                    Log.Error("notificationDataProcess", ex.Message);
                }
            }
        }

        private async System.Threading.Tasks.Task HandleDataNotification(System.Collections.Generic.IDictionary<string, string> notificationData)
        {
            await System.Threading.Tasks.Task.FromResult(0);
        }
    }
}
