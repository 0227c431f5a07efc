/*
 * Settings list built on the shared online list base class. After the base inflates the layout, it
 * adds an overlay divider between rows. The offline message and the no-records message both use
 * the option-download offline text, so an empty list and an offline state show the same words.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.Settings;
using ProducerAccessApp.Droid.Views;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Droid.Views.RecyclerViewDividers;
using Android.Widget;
using Android.Support.V4.App;

namespace ProducerAccessApp.Droid.Fragments.Settings
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class SettingsFragment : BaseOnlineListWithEmptySupportFragment<SettingsViewModel>
    {
        protected override string Title => GetString(Resource.String.shared_title_settings);

        protected override int FragmentLayoutId => Resource.Layout.fragment_settings;

        protected override string OfflineMessage => GetString(Resource.String.option_download_offline_message);

        protected override int RecyclerEmptySupportViewId => Resource.Id.settings_list;

        protected override string NoRecordsMessage => GetString(Resource.String.option_download_offline_message);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Uses the same id that is handed to the base class, and relies on base.OnCreateView
            // having produced the view. The decoration draws vertical-orientation dividers between
            // items.
            var emptySupportRecyclerView = view.FindViewById<MvxRecyclerEmptySupportView>(Resource.Id.settings_list);

            emptySupportRecyclerView.AddItemDecoration(new OverlayDivider(Context, Android.Widget.Orientation.Vertical));

            return view;
        }
    }
}
