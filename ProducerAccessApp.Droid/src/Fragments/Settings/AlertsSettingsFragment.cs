/*
 * Shows the alert settings screen, saves it through the view model from a menu action, and shows
 * any save message the view model publishes as a snackbar. OnCreateView binds the view model's
 * SaveMessage to this fragment's SaveMessage property, so the setter runs on each change. The menu
 * comes from the add_settings_menu resource, and its menu_add_number item runs SaveCommand once
 * CanExecute passes. OfflineMessage overrides the base member with text about being unable to
 * modify alerts.
 */
namespace ProducerAccessApp.Droid.Fragments.Settings
{
    using Android.OS;
    using Android.Runtime;
    using Android.Support.Design.Widget;
    using Android.Views;

    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Droid.Views.Attributes;

    using ProducerAccessApp.Core.ViewModels.Settings;
    using ProducerAccessApp.Droid.Extensions;

    [MvxFragmentPresentation(typeof(Core.ViewModels.HomeViewModel), Resource.Id.container_content, AddToBackStack = true)]
    [Register("AlertsSettingsFragment")]
    public class AlertsSettingsFragment : BaseOnlineFragment<AlertsSettingsViewModel>
    {
        #region Private Fields

        /// <summary>
        /// Holds the last message from the binding, which the getter returns.
        /// </summary>
        private string _saveMessage;
        #endregion Private Fields

        protected override string Title => this.GetString(Resource.String.title_alert_settings);

        protected override int FragmentLayoutId => Resource.Layout.fragment_alert_settings;

        protected override string OfflineMessage => GetString(Resource.String.message_unable_to_modify_alerts);

        public AlertsSettingsFragment()
        {
            // Needed so that Android calls OnCreateOptionsMenu and the save action is shown.
            this.HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            MvxFluentBindingDescriptionSet<AlertsSettingsFragment, AlertsSettingsViewModel> set = this.CreateBindingSet<AlertsSettingsFragment, AlertsSettingsViewModel>();
            set.Bind(this).For(f => f.SaveMessage).To(vm => vm.SaveMessage);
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
                // On this screen the menu_add_number item from the shared menu resource acts as
                // the save action.
                case Resource.Id.menu_add_number:
                    if (ViewModel.SaveCommand.CanExecute(null))
                    {
                        ViewModel.SaveCommand.Execute(null);
                    }
                    break;
            }

            // The base implementation always runs and supplies the return value, even after a
            // save.
            return base.OnOptionsItemSelected(item);
        }

        public string SaveMessage
        {
            get { return _saveMessage; }
            set
            {
                _saveMessage = value;
                // A null, empty or whitespace message is still stored but shows nothing, so the
                // view model can clear the message without an empty snackbar appearing.
                if (!string.IsNullOrWhiteSpace(_saveMessage))
                {
                    Snackbar snackbar = Snackbar.Make(this.View.Parent as View, _saveMessage, Snackbar.LengthLong).SetDefaultTheme(this.Context);
                    snackbar.Show();
                }
            }
        }
    }
}
