/*
 * Launcher splash activity, kept out of history by NoHistory, that shows the SplashScreen layout
 * while MvvmCross starts up. It hands its launching Intent to HandleNotificationData only after
 * the base class has triggered the first navigation.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using ProducerAccessApp.Droid.Extensions;

namespace ProducerAccessApp.Droid.Activites
{
    [Activity(Label = "Producer Access", MainLauncher = true, Icon = "@drawable/welnolix_icon", Theme = "@style/Theme.Splash", NoHistory = true)]
    public class SplashScreen : MvxSplashScreenAppCompatActivity
    {
        public SplashScreen()
            : base(Resource.Layout.SplashScreen)
        {
        }

        protected override void TriggerFirstNavigate()
        {
            base.TriggerFirstNavigate();

            Intent.HandleNotificationData();
        }
    }
}
