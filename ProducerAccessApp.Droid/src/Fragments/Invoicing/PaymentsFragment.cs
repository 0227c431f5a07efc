/*
 * Configures the payments list for the shared online list base class. It supplies a layout, the
 * payments title and the id of the recycler that gets empty-list support. The layout resource is
 * fragment_statements and the recycler id is invoice_list. It is presented in HomeViewModel's
 * content container.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.Invoicing;
using ProducerAccessApp.Droid.Views;

namespace ProducerAccessApp.Droid.Fragments.Invoicing
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class PaymentsFragment : BaseOnlineListWithEmptySupportFragment<PaymentsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_statements;

        protected override string Title => GetString(Resource.String.shared_title_payments);

        protected override int RecyclerEmptySupportViewId => Resource.Id.invoice_list;
    }
}
