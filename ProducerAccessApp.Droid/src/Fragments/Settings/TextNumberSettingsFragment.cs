/*
 * Text-number settings list on the shared online list base class, with its own layout, title and
 * offline message. After the base builds the view, it finds the list by the id given to the base
 * class and adds an overlay divider between rows.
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
    public class TextNumberSettingsFragment : BaseOnlineListWithEmptySupportFragment<TextNumbersSettingsViewModel>
    {
        protected override string Title => GetString(Resource.String.shared_title_text_number_settings);

        protected override int FragmentLayoutId => Resource.Layout.fragment_text_number_settings;

        protected override int RecyclerEmptySupportViewId => Resource.Id.text_mumbers_settings_list;

        protected override string OfflineMessage => GetString(Resource.String.option_download_offline_message);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Relies on base.OnCreateView having produced the view. The id matches
            // RecyclerEmptySupportViewId, so the divider is added to the same recycler whose id is
            // handed to the base class.
            var emptySupportRecyclerView = view.FindViewById<MvxRecyclerEmptySupportView>(Resource.Id.text_mumbers_settings_list);

            emptySupportRecyclerView.AddItemDecoration(new OverlayDivider(Context, Android.Widget.Orientation.Vertical));

            return view;
        }
    }
}
