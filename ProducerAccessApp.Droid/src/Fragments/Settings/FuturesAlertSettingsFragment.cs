/*
 * Settings screen for futures alerts that saves through the menu's save item and reports the
 * result as a snackbar. OnCreateView binds the view model's UpdateCommandStatus to a fragment
 * property. Each value pushed through that binding picks a success or failure message, and any
 * other status shows nothing. The offline message is replaced with the option-download text.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Droid.Views;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels.Settings;
using MvvmCross.Binding.BindingContext;
using ProducerAccessApp.Droid.Extensions;
using ProducerAccessApp.Core.Models;

namespace ProducerAccessApp.Droid.Fragments.Settings
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class FuturesAlertSettingsFragment : BaseOnlineFragment<FuturesAlertSettingsViewModel>
    {
        /// <summary>
        /// Last status pushed by the binding; only Success and Fail lead to a snackbar.
        /// </summary>
        private CommandStatus _updateCommandStatus;

        protected override string Title => GetString(Resource.String.shared_title_futures_alert_settings);

        protected override int FragmentLayoutId => Resource.Layout.fragment_futures_alerts_settings;

        protected override string OfflineMessage => GetString(Resource.String.option_download_offline_message);

        public FuturesAlertSettingsFragment()
        {
            // Lets Android route menu creation and item selection to this fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // The binding targets this fragment, so every status change from the view model runs
            // the UpdateCommandStatus setter below.
            var set = this.CreateBindingSet<FuturesAlertSettingsFragment, FuturesAlertSettingsViewModel>();
            set.Bind(this)
               .For(f => f.UpdateCommandStatus)
               .To(vm => vm.UpdateCommandStatus);

            set.Apply();

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.options_action_save:
                    // CanExecute is checked first, so taps while the command is disabled are
                    // ignored.
                    if (ViewModel.UpdateCommand.CanExecute(null))
                    {
                        ViewModel.UpdateCommand.Execute(null);
                    }
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public CommandStatus UpdateCommandStatus
        {
            get { return _updateCommandStatus; }
            set
            {
                _updateCommandStatus = value;

                // Stays null for any status other than Success and Fail, so those statuses show no
                // snackbar.
                int? snackBarMessageId = null;
                switch (_updateCommandStatus)
                {
                    case CommandStatus.Success:
                        snackBarMessageId = Resource.String.futures_alert_settings_update_is_success;
                        break;

                    case CommandStatus.Fail:
                        snackBarMessageId = Resource.String.futures_alert_settings_update_is_failure;
                        break;
                }

                // Casting back to int selects the Snackbar.Make overload that takes a string
                // resource id. The snackbar is anchored on the parent of the fragment's view.
                if (snackBarMessageId != null)
                    Snackbar.Make(View.Parent as ViewGroup, (int)snackBarMessageId, Snackbar.LengthLong)
                            .SetDefaultTheme(Context).Show();
            }
        }
    }
}
