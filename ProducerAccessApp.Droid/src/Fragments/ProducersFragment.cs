/*
 * Producers screen shown in the home activity's container_content with a back-stack entry.
 * BaseFragment inflates producers_view with binding to ProducersViewModel and sets the activity
 * title.
 */
using Android.Runtime;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;

namespace ProducerAccessApp.Droid.Fragments
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(HomeViewModel), FragmentContentId = Resource.Id.container_content, AddToBackStack = true)]
    [Register("ProducersFragment")]
    public class ProducersFragment : BaseFragment<ProducersViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.producers_view;

        protected override string Title => GetString(Resource.String.title_producers);
    }
}
