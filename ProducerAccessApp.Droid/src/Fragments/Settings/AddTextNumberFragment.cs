/*
 * Shows a screen for adding a number, runs the view model's add command from the menu, and reports
 * the result as a snackbar. OnCreateView binds the view model's AddNumberCommandStatus to this
 * fragment's AddCommandStatus property, so each status change runs its setter. The setter picks a
 * success or an error string and shows it. The menu appears because the constructor sets
 * HasOptionsMenu. The add item calls Execute only after CanExecute passes, so a disabled command
 * does nothing.
 */
namespace ProducerAccessApp.Droid.Fragments.Settings
{
    using Android.OS;
    using Android.Runtime;
    using Android.Support.Design.Widget;
    using Android.Views;

    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Droid.Views.Attributes;

    using ProducerAccessApp.Core;
    using ProducerAccessApp.Core.Models;
    using ProducerAccessApp.Core.ViewModels.Settings;
    using ProducerAccessApp.Droid.Extensions;

    [MvxFragmentPresentation(typeof(Core.ViewModels.HomeViewModel), Resource.Id.container_content, AddToBackStack = true)]
    [Register("AddTextNumberFragment")]
    public class AddTextNumberFragment : BaseOnlineFragment<AddTextNumberViewModel>
    {
        /// <summary>
        /// Holds the last status the binding pushed in, which the getter returns.
        /// </summary>
        private CommandStatus _addCommandStatus;

        protected override int FragmentLayoutId => Resource.Layout.fragment_add_number;

        protected override string Title => this.GetString(Resource.String.title_add_number);

        public AddTextNumberFragment()
        {
            // Without this flag Android never calls OnCreateOptionsMenu, and the add action would
            // not appear in the toolbar.
            this.HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The binding is built after base.OnCreateView has created the view. Once applied,
            // every later change to AddNumberCommandStatus runs the AddCommandStatus setter.
            MvxFluentBindingDescriptionSet<AddTextNumberFragment, AddTextNumberViewModel> set = this.CreateBindingSet<AddTextNumberFragment, AddTextNumberViewModel>();
            set.Bind(this).For(f => f.AddCommandStatus).To(vm => vm.AddNumberCommandStatus);
            set.Apply();

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.add_settings_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_add_number:
                    if (ViewModel.AddNumberCommand.CanExecute(null))
                    {
                        ViewModel.AddNumberCommand.Execute(null);
                    }
                    break;
            }

            // Every item goes on to the base implementation, including the add item handled above,
            // so the return value always comes from the base.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Success and Fail each show their own message; any other status shows nothing.
        /// </summary>
        public CommandStatus AddCommandStatus
        {
            get { return _addCommandStatus; }
            set
            {
                _addCommandStatus = value;
                string message;
                switch (_addCommandStatus)
                {
                    case CommandStatus.Success:
                        message = this.GetString(Resource.String.message_add_number_success);
                        break;
                    case CommandStatus.Fail:
                        message = this.GetString(Resource.String.message_add_number_error);
                        break;
                    default:
                        message = string.Empty;
                        break;
                }

                // The default branch leaves an empty string, so no snackbar appears. The new value
                // is not compared with the old one, so setting Success twice shows the success
                // message twice.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    // The snackbar is attached to the parent of this fragment's root view.
                    Snackbar snackbar = Snackbar.Make(this.View.Parent as View, message, Snackbar.LengthLong).SetDefaultTheme(this.Context);
                    snackbar.Show();
                }
            }
        }
    }
}
