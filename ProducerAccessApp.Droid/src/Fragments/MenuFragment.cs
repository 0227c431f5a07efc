/*
 * Navigation menu fragment placed in the HomeViewModel activity's navigation_frame with no
 * back-stack entry, so Back never pops it. It inflates menu_view with MvvmCross binding against
 * MenuViewModel and discards the base view.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;

namespace ProducerAccessApp.Droid.Fragments
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(HomeViewModel), FragmentContentId = Resource.Id.navigation_frame, AddToBackStack = false)]
    [Register("MenuFragment")]
    public class MenuFragment : MvxFragment<MenuViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var self = this.BindingInflate(Resource.Layout.menu_view, null);

            return self;
        }
    }
}
