/*
 * Sets up the invoicing statements screen on the shared online list base class. After the base
 * view is built, it switches the statement-number spinner to the platform's simple item layouts.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.Invoicing;
using ProducerAccessApp.Droid.Views;
using Android.Widget;

namespace ProducerAccessApp.Droid.Fragments.Invoicing
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class StatementsFragment : BaseOnlineListWithEmptySupportFragment<StatementsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_invoice;

        protected override string Title => GetString(Resource.String.shared_title_invoicing);

        protected override int RecyclerEmptySupportViewId => Resource.Id.statement_list;

        /// <summary>
        /// base.OnCreateView must run first, because it produces the view that holds the spinner.
        /// The lookup expects statement_number_spinner to exist in the inflated layout.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            
            var spinner = view.FindViewById<MvxAppCompatSpinner>(Resource.Id.statement_number_spinner);

            // The built-in templates show each entry as plain text: one template for the closed
            // spinner and one for each row of the open drop-down.
            spinner.ItemTemplateId = Android.Resource.Layout.SimpleSpinnerItem;
            spinner.DropDownItemTemplateId = Android.Resource.Layout.SimpleSpinnerDropDownItem;

            return view;
        }
    }
}
