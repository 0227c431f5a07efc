/*
 * Foreground service that runs one pass of the background upload queue per start and then stops
 * itself. A repeating alarm restarts it until an upload pass succeeds. SetUploadAlarm arms the
 * alarm at most once while the static flag is set, and a successful pass cancels it and clears the
 * flag. Both go through the same lock and build matching PendingIntents from
 * GetServiceStartIntent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using MvvmCross.Platform;
using ProducerAccessApp.Core.Services;
using System.Threading.Tasks;

namespace ProducerAccessApp.Droid.Services
{
    [Service]
    public class BackgroundUploadService : Service
    {
        /// <summary>
        /// Request code of the start PendingIntent, so setting and cancelling the alarm match the
        /// same intent.
        /// </summary>
        public const int ServiceId = 42;
        public const int ServiceRunningNotificationId = 4200;

        /// <summary>
        /// Static, so the flag is shared by every caller in the process, not held per service
        /// instance.
        /// </summary>
        private static bool _uploadAlarmSet = false;
        private static object _uploadAlarmLock = new object();

        private BackgroundUploadServiceBinder _binder;
        private IBackgroundUploadQueueService _uploadQueueService;

        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            if (_uploadQueueService == null)
            {
                // A start from the alarm may come before any UI has set up MvvmCross, so setup is
                // forced before the queue service is resolved.
                var setup = MvvmCross.Droid.Platform.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
                setup.EnsureInitialized();
                Mvx.TryResolve<IBackgroundUploadQueueService>(out _uploadQueueService);
            }

            StartServiceInForeground();
            UploadData();

            // NotSticky: the system does not restart a killed service; the alarm is what brings it
            // back.
            return StartCommandResult.NotSticky;
        }

        private void StartServiceInForeground()
        {
            var notification = new Notification.Builder(this)
                .SetContentTitle(Resources.GetString(Resource.String.app_name))
                .SetContentText(Resources.GetString(Resource.String.background_upload_notification_label))
                .SetSmallIcon(Resource.Drawable.ic_stat_cloud_upload_48_white)
                .SetOngoing(true)
                .Build();

            StartForeground(ServiceRunningNotificationId, notification);
        }

        private void UploadData()
        {
            // Runs on the thread pool so OnStartCommand returns on the main thread without waiting
            // for the upload.
            Task.Run(async () =>
            {
                try
                {
                    var success = await _uploadQueueService?.TryUploadItemsAsync();
                    if (success)
                    {
                        CancelUploadAlarm(this);
                    }
                }
                finally
                {
                    //stop the service when it's done, or failed (it will be restarted by the alarm if it is needed again)
                    StopSelf();
                }
            });
        }

        public static void SetUploadAlarm(Context context)
        {
            lock (_uploadAlarmLock)
            {
                // Skipping when the alarm is already set keeps repeated messages from rescheduling
                // it, which would push the first trigger back each time.
                if (!_uploadAlarmSet)
                {
                    var pendingIntent = GetServiceStartIntent(context);

                    // each upload will cause the alarm to be cancelled.
                    // restart the alarm every 15 minutes if there are any items in the queue that haven't been uploaded
                    var triggerTime = SystemClock.ElapsedRealtime() + 60 * 1000;

                    // The first run is 60 * 1000 = 60,000 ms, one minute, from now on the
                    // elapsed-realtime clock. The Wakeup type wakes a sleeping device, and the
                    // inexact repeat lets the system shift each run.
                    GetAlarmManager(context).SetInexactRepeating(AlarmType.ElapsedRealtimeWakeup, triggerTime, AlarmManager.IntervalHour / 4, pendingIntent);
                    _uploadAlarmSet = true;
                }
            }
        }

        private static void CancelUploadAlarm(Context context)
        {
            lock (_uploadAlarmLock)
            {
                var pendingIntent = GetServiceStartIntent(context);

                GetAlarmManager(context).Cancel(pendingIntent);
                // Cleared so the next SetUploadAlarm call arms the alarm again.
                _uploadAlarmSet = false;
            }
        }

        private static AlarmManager GetAlarmManager(Context context)
        {
            return (AlarmManager)context.ApplicationContext.GetSystemService(Context.AlarmService);
        }

        private static PendingIntent GetServiceStartIntent(Context context)
        {
            var backgroundUploadContext = context.ApplicationContext;
            var serviceIntent = new Intent(backgroundUploadContext, typeof(BackgroundUploadService));
            return PendingIntent.GetService(backgroundUploadContext, ServiceId, serviceIntent, 0);
        }

        public override IBinder OnBind(Intent intent)
        {
            _binder = _binder ?? new BackgroundUploadServiceBinder(this);
            return _binder;
        }
    }
}
