/*
 * Configures the signature-request list for the shared online list base class. It supplies the
 * layout, the title and the id of the recycler view that gets empty-list support. It is presented
 * in HomeViewModel's content container and uses the same title as the single-request signing
 * screen.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.Documents;
using ProducerAccessApp.Droid.Views;

namespace ProducerAccessApp.Droid.Fragments.Documents
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class SignatureRequestsFragment : BaseOnlineListWithEmptySupportFragment<SignatureRequestsViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_signature_requests;

        protected override string Title => GetString(Resource.String.shared_title_for_signing);

        protected override int RecyclerEmptySupportViewId => Resource.Id.signature_requests_list;
    }
}
