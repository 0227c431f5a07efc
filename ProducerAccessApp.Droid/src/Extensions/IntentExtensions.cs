/*
 * Turns the string extras of an Android intent into a JSON object and hands it to the
 * notification-open service, skipping keys that MvvmCross adds. HandleNotificationData is an
 * extension method, so any intent can pass its own extras this way. Nothing is sent when the
 * intent has no extras, when no usable string value remains, or when the service can't be
 * resolved.
 */
using Android.Content;
using Android.OS;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using ProducerAccessApp.Core.Services.PushNotification;

namespace ProducerAccessApp.Droid.Extensions
{
    public static class IntentExtensions
    {
        public static void HandleNotificationData(this Intent intent)
        {
            var bundle = intent.Extras;

            // Intents with no extras bundle, or with an empty one, are ignored.
            if (bundle != null && bundle.KeySet().Count > 0)
            {
                var jObject = new JObject();
                // Stays false when every key is filtered out or holds a non-string value, so an
                // intent that carries only MvvmCross data sends nothing.
                var containsUserData = false;

                foreach (string key in bundle.KeySet())
                {
                    //The keys, added by MvvmCross, starts with "Mvx"
                    //They should be filtered because they aren't a part of Firebase Cloud Messaging notification data
                    if (!key.StartsWith("Mvx", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Bundle.GetString yields null for values that aren't strings, so only
                        // string extras reach the JSON. For example, title "Hi" plus an int count
                        // of 3 becomes {"title": "Hi"}.
                        var value = bundle.GetString(key);
                        if (value != null)
                        {
                            jObject.Add(key, value);
                            containsUserData = true;
                        }
                    }
                }

                // CanResolve is checked first; if the service isn't registered, the collected data
                // is dropped.
                if (containsUserData && Mvx.CanResolve<INotificationOpenService>())
                {
                    var notificationOpenService = Mvx.Resolve<INotificationOpenService>();
                    var dataString = jObject.ToString();
                    // The returned task is not awaited, so this method returns before processing
                    // completes.
                    notificationOpenService.ProcessNotificationDataAsync(dataString);
                }
            }
        }
    }
}
