/*
 * Receives Firebase instance-ID token refreshes and hands the new token to the core
 * IPushNotificationService, saved under PushService.Google. SendRegistrationToServer is async
 * void, so OnTokenRefresh logs "Saved Token" without waiting for the save to finish.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using MemberAccess.Core.Models.PushNotification;
using MvvmCross.Platform;
using ProducerAccessApp.Core.Services.PushNotification;
using System;

namespace ProducerAccessApp.Droid.Services
{
    [Service(Exported = true, Name = "com.galdeto.produceraccess.ProducerAccessApp.Droid.Services.FirebaseIIDService"),
        IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        private const string TAG = "FirebaseIIDService";

        public override void OnTokenRefresh()
        {
            Log.Info(TAG, $"{nameof(OnTokenRefresh)}");

            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Info(TAG, "Retrieved token");
            Log.Debug(TAG, "Refreshed token received");
            SendRegistrationToServer(refreshedToken);
            Log.Info(TAG, "Saved Token");
        }

        private async void SendRegistrationToServer(string token)
        {
            // If the service cannot be resolved, the token is not sent.
            if (Mvx.TryResolve(out IPushNotificationService pushNotificationService))
            {
                try
                {
                    await pushNotificationService.SaveRegistrationAsync(token, PushService.Google);
                    Log.Debug(TAG, "Sent token");
                }
                catch (Exception ex)
                {
                    // Failures are only logged; nothing here retries the save.
                    Log.Error(TAG, "push registration failed: " + ex.Message);
                }
            }
        }
    }
}
