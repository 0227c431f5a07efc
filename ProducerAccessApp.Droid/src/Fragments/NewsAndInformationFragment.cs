/*
 * News and information screen shown in the home activity's container_content with a back-stack
 * entry. BaseOnlineFragment supplies its layout, its title and the offline Snackbar bound to the
 * view model's Online.
 */
using Android.Runtime;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;

namespace ProducerAccessApp.Droid.Fragments
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(HomeViewModel), FragmentContentId = Resource.Id.container_content, AddToBackStack = true)]
    [Register("NewsAndInformationFragment")]
    public class NewsAndInformationFragment : BaseOnlineFragment<NewsAndInformationViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.news_and_info_view;

        protected override string Title => GetString(Resource.String.title_news_and_information);
    }
}
