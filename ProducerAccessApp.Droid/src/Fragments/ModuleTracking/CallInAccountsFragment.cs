/*
 * Configures the call-in accounts list on the shared online list base class. It supplies the
 * layout, the call-in title and the id of the recycler that gets empty-list support. The screen is
 * presented in HomeViewModel's content container. Apart from these three values, it adds nothing
 * to the base class.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.ModuleTracking;
using ProducerAccessApp.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Droid.Extensions;
using ProducerAccessApp.Core.Models;
using System;
using ProducerAccessApp.Core.Extensions;
using Android.Widget;
using Button = Android.Widget.Button;

namespace ProducerAccessApp.Droid.Fragments.ModuleTracking
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class CallInAccountsFragment : BaseOnlineListWithEmptySupportFragment<CallInAccountsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_call_in_accounts;

        protected override string Title => GetString(Resource.String.shared_title_call_in);

        protected override int RecyclerEmptySupportViewId => Resource.Id.callin_list;
    }

}
