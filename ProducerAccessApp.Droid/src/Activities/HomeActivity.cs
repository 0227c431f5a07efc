using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Firebase.Iid;
using MemberAccess.Core.Models.PushNotification;
using MvvmCross.Droid.Support.V7.AppCompat;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Droid.Extensions;

namespace ProducerAccessApp.Droid.Activities
{
    /// <summary>
    /// Host of the fragments: a drawer with the menu (navigation_frame) beside the content
    /// (container_content).
    /// </summary>
    [Activity(Label = "Producer Access", Theme = "@style/AppTheme")]
    public class HomeActivity : MvxAppCompatActivity<HomeViewModel>
    {
        private DrawerLayout _drawerLayout;
        private bool _showDefaultView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);
            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

            // A recreated activity gets its fragments back from the saved state.
            if (savedInstanceState == null)
            {
                ViewModel.ShowMenu();
                _showDefaultView = true;
            }

            var token = FirebaseInstanceId.Instance.Token;
            if (!string.IsNullOrEmpty(token))
            {
                ViewModel.UpdatePushRegistration(token, PushService.Google);
            }
        }

        /// <summary>
        /// The default view comes at the first resume, and only when the navigation that started this
        /// activity (a screen it hosts, such as Accounts after login) put nothing into the content.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (_showDefaultView)
            {
                _showDefaultView = false;
                SupportFragmentManager.ExecutePendingTransactions();
                if (SupportFragmentManager.FindFragmentById(Resource.Id.container_content) == null)
                {
                    ViewModel.ShowDefaultView();
                }
            }
        }

        public void CloseNavigationMenu()
        {
            _drawerLayout?.CloseDrawers();
        }

        /// <summary>
        /// A tapped notification reaching the running activity brings its data in a new intent.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            intent.HandleNotificationData();
        }
    }
}
