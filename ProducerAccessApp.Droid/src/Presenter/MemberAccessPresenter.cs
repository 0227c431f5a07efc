/*
 * MvvmCross AppCompat presenter that adjusts navigation for this app. The login activity starts on
 * a cleared task, and ClearBackStackHint and LogoutPresentationHint pop fragments or finish
 * activities before the base handles them. The home navigation drawer closes before any fragment
 * is shown, and fragments other than the menu slide in. It also serves ICurrentViewModelService by
 * reading the top view's view model. The top activity always comes from the container's
 * IMvxAndroidCurrentTopActivity, so every helper does nothing or returns null when that is not
 * registered.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Views;
using MvvmCross.Droid.Views.Attributes;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.PresentationHints;
using ProducerAccessApp.Droid.Activities;
using Exception = System.Exception;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace ProducerAccessApp.Droid.Presenter
{
    public class MemberAccessPresenter : MvxAppCompatViewPresenter, ICurrentViewModelService
    {
        public MemberAccessPresenter(System.Collections.Generic.IEnumerable<System.Reflection.Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }

        protected override void ShowActivity(System.Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            //when navigating to the login activity, clear all activities on the backstack to prevent the user from returning without logging in again
            if (view == typeof(LoginActivity))
            {
                var intent = CreateIntentForRequest(request);
                // ClearTask only takes effect together with NewTask, which is why both flags are
                // added.
                intent.AddFlags(ActivityFlags.ClearTask);
                intent.AddFlags(ActivityFlags.NewTask);
                ShowIntent(intent);
            }
            else
            {
                base.ShowActivity(view, attribute, request);
            }
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is ClearBackStackHint clearHint)
            {
                // Example with back stack A, B, C: StopAtFirstView true leaves A, and false leaves
                // nothing.
                ClearHistory(clearHint.StopAtFirstView);
            }
            else if (hint is LogoutPresentationHint)
            {
                // FinishAffinity closes the top activity and those below it in the task that share
                // its affinity.
                FinishTopActivity();
            }

            // Every hint, including the two handled above, still reaches the base presenter.
            base.ChangePresentation(hint);
        }

        protected override void ShowFragment(System.Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (CurrentActivity is HomeActivity homeActivity)
            {
                // Closes the drawer first so the new fragment is not shown behind an open menu.
                homeActivity.CloseNavigationMenu();
            }

            base.ShowFragment(view, attribute, request);
        }

        /// <summary>
        /// Performs a fragment show transaction.
        /// </summary>
        /// <param name="fragmentManager">Fragment manager.</param>
        /// <param name="attribute">Attribute.</param>
        /// <param name="request">Request.</param>
        protected override void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            base.PerformShowFragmentTransaction(fragmentManager, attribute, request);
        }

        protected override void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
            if (attribute.ViewModelType != typeof(MenuViewModel))
            {
                // The same pair is used for enter/exit and for pop enter/exit, so Back also slides
                // in from the right; the menu fragment in navigation_frame gets no animation.
                ft.SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }

            base.OnBeforeFragmentChanging(ft, fragment, attribute);
        }

        private void ClearHistory(bool stopAtFirstView = true)
        {
            var currentActivity = GetTopActivity();
            if (currentActivity is AppCompatActivity appCompatActivity)
            {
                var fragmentManager = appCompatActivity.SupportFragmentManager;
                if (!stopAtFirstView)
                {
                    // A null name with Inclusive pops every entry; the support manager takes the
                    // flag as an int.
                    fragmentManager.PopBackStack(null, (int)PopBackStackFlags.Inclusive);
                }
                else if (fragmentManager.BackStackEntryCount > 0)
                {
                    // Pops back to the oldest entry by its id; flag 0 keeps that entry, so the
                    // first fragment stays shown. An empty stack is left alone.
                    var backStackEntry = fragmentManager.GetBackStackEntryAt(0);
                    fragmentManager.PopBackStack(backStackEntry.Id, 0);
                }
            }
            else if (currentActivity != null)
            {
                // Non-AppCompat activities use the framework fragment manager with the same two
                // cases.
                var fragmentManager = currentActivity.FragmentManager;
                if (!stopAtFirstView)
                {
                    fragmentManager.PopBackStack(null, PopBackStackFlags.Inclusive);
                }
                else if (fragmentManager.BackStackEntryCount > 0)
                {
                    var backStackEntry = fragmentManager.GetBackStackEntryAt(0);
                    fragmentManager.PopBackStack(backStackEntry.Id, 0);
                }
            }
        }

        private void FinishTopActivity()
        {
            GetTopActivity()?.FinishAffinity();
        }

        private Activity GetTopActivity()
        {
            Activity topActivity = null;
            // TryResolve leaves the result null when no top-activity tracker is registered.
            if (Mvx.TryResolve<IMvxAndroidCurrentTopActivity>(out IMvxAndroidCurrentTopActivity mvxAndroidCurrentTopActivity))
            {
                topActivity = mvxAndroidCurrentTopActivity.Activity;
            }

            return topActivity;
        }

        /// <summary>
        /// For HomeActivity the view model comes from the fragment of the newest back-stack entry,
        /// found by a tag equal to the entry's name. Fragments shown without an entry, such as the
        /// menu, and an empty stack give null. Other activities report their own view model if they
        /// are an IMvxView.
        /// </summary>
        public IMvxViewModel CurrentViewModel
        {
            get
            {
                var activity = GetTopActivity();
                if (activity is HomeActivity)
                {
                    if (activity is AppCompatActivity appCompatActivity)
                    {
                        var fragmentManager = appCompatActivity.SupportFragmentManager;
                        var topStackPosition = fragmentManager.BackStackEntryCount - 1;
                        if (topStackPosition >= 0)
                        {
                            var entry = fragmentManager.GetBackStackEntryAt(topStackPosition);
                            if (fragmentManager.FindFragmentByTag(entry.Name) is IMvxView fragment)
                                return fragment.ViewModel;
                        }
                    }
                    else if (activity != null)
                    {
                        var fragmentManager = activity.FragmentManager;
                        var topStackPosition = fragmentManager.BackStackEntryCount - 1;
                        if (topStackPosition >= 0)
                        {
                            var entry = fragmentManager.GetBackStackEntryAt(topStackPosition);
                            if (fragmentManager.FindFragmentByTag(entry.Name) is IMvxView fragment)
                                return fragment.ViewModel;
                        }
                    }
                }
                else if (activity is IMvxView view)
                {
                    return view.ViewModel;
                }

                return null;
            }
        }
    }
}
