/*
 * Configures the module information list on the shared online list base class with its own layout
 * and title. The empty-support recycler id it names is callin_list, the same id the call-in
 * accounts screen uses. The screen is presented in HomeViewModel's content container.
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

namespace ProducerAccessApp.Droid.Fragments.ModuleTracking
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class ModuleInfoFragment : BaseOnlineListWithEmptySupportFragment<ModuleInfoViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_module_info;

        protected override string Title => GetString(Resource.String.shared_title_module_info);

        protected override int RecyclerEmptySupportViewId => Resource.Id.callin_list;
    }
}
