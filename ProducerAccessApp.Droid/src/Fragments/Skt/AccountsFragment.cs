/*
 * Shows the accounts list with an empty-state layout and sets up the company spinner's row
 * layouts. The base list fragment gets layout_empty as the view to show when the list has no
 * items.
 */
namespace ProducerAccessApp.Droid.Fragments.Skt
{
    using Android.Runtime;

    using MvvmCross.Droid.Views.Attributes;

    [MvxFragmentPresentation(typeof(Core.ViewModels.HomeViewModel), Resource.Id.container_content, AddToBackStack = true)]
    [Register("AccountsFragment")]
    public class AccountsFragment : BaseOnlineListWithEmptySupportFragment<Core.ViewModels.Skt.AccountsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_accounts;

        protected override string Title => GetString(Resource.String.menu_item_accounts);

        /// <summary>
        /// Id of the view, inside fragment_accounts, that the base list fragment uses for the empty
        /// state.
        /// </summary>
        protected override int RecyclerEmptySupportViewId => Resource.Id.layout_empty;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = base.OnCreateView(inflater, container, savedInstanceState);

            //Setup spinner ItemTemplateIds
            MvvmCross.Droid.Support.V7.AppCompat.Widget.MvxAppCompatSpinner companySpinner =
                view.FindViewById<MvvmCross.Droid.Support.V7.AppCompat.Widget.MvxAppCompatSpinner>(Resource.Id.company_spinner);
            // The spinner can only be found after base.OnCreateView has inflated the layout.
            // Android's built-in simple spinner layouts render both the selected item and the
            // drop-down rows.
            companySpinner.ItemTemplateId = Android.Resource.Layout.SimpleSpinnerItem;
            companySpinner.DropDownItemTemplateId = Android.Resource.Layout.SimpleSpinnerDropDownItem;

            return view;
        }
    }
}
