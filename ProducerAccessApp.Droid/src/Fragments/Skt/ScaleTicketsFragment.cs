/*
 * Lists scale tickets with an empty-state view and lets the user switch the period with a filter
 * dialog. The view model's CanChangeSummaryType flows through a binding into a property that
 * toggles the filter menu item, and the menu callback applies the same stored value when the item
 * is first built. Opening the dialog maps the current SummaryType to a checked row. The dialog
 * then reports the tapped row to OnClick, which runs the matching Today, Yesterday or YearToDate
 * command and dismisses the dialog.
 */
namespace ProducerAccessApp.Droid.Fragments.Skt
{
    using System.Windows.Input;

    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Android.Support.V7.App;

    using MemberAccess.Core.Models.Common;

    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Droid.Views.Attributes;

    using ProducerAccessApp.Core.ViewModels.Skt;

    [MvxFragmentPresentation(typeof(Core.ViewModels.HomeViewModel), Resource.Id.container_content, AddToBackStack = true)]
    [Register("ScaleTicketsFragment")]
    public class ScaleTicketsFragment : BaseOnlineListWithEmptySupportFragment<ScaleTicketsViewModel>,
                                        IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// The latest bound value, cached because the menu item may not exist yet when the binding
        /// fires.
        /// </summary>
        private bool _canChangeSummaryType;
        /// <summary>
        /// Set in OnCreateOptionsMenu; it is null before then, so the setter guards against null.
        /// </summary>
        private IMenuItem _summaryTypeFilterItem;

        public ScaleTicketsFragment()
        {
            this.HasOptionsMenu = true;
        }

        protected override string Title => GetString(Resource.String.screen_title_scale_tickets);

        protected override int FragmentLayoutId => Resource.Layout.fragment_scale_ticket_list;

        /// <summary>
        /// Id of the view that the base list fragment shows when the list is empty.
        /// </summary>
        protected override int RecyclerEmptySupportViewId => Resource.Id.layout_empty;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = base.OnCreateView(inflater, container, savedInstanceState);

            MvxFluentBindingDescriptionSet<ScaleTicketsFragment, ScaleTicketsViewModel> set = this.CreateBindingSet<ScaleTicketsFragment, ScaleTicketsViewModel>();
            // Once applied, every change to the view model's CanChangeSummaryType runs the setter
            // below.
            set.Bind(this).For(v => v.CanChangeSummaryType).To(vm => vm.CanChangeSummaryType);
            set.Apply();

            return view;
        }

        public bool CanChangeSummaryType
        {
            get { return _canChangeSummaryType; }
            set
            {
                _canChangeSummaryType = value;
                if (_summaryTypeFilterItem != null)
                    _summaryTypeFilterItem.SetVisible(_canChangeSummaryType);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.fragment_base_menu, menu);
            this._summaryTypeFilterItem = menu.FindItem(Resource.Id.menu_change_filter);
            // Brings the new menu item in line with any value the binding set earlier.
            this._summaryTypeFilterItem.SetVisible(CanChangeSummaryType);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_change_filter:
                    ShowDateFilterDialog();
                    // The filter click is consumed here and does not reach the base class.
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void ShowDateFilterDialog()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this.Context);
            // -1 means no row is checked, which is what happens when SummaryType matches none of
            // the three cases. The row order 0, 1, 2 is relied on by OnClick.
            int selectedType = -1;
            switch (this.ViewModel.SummaryType)
            {
                case SummaryType.Today:
                    selectedType = 0;
                    break;
                case SummaryType.Yesterday:
                    selectedType = 1;
                    break;
                case SummaryType.YearToDate:
                    selectedType = 2;
                    break;
            }
            // Registers this fragment as the click listener, so selecting a row calls OnClick.
            builder.SetSingleChoiceItems(Resource.Array.filter_options, selectedType, this);
            builder.Show();
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            ICommand command;
            switch (which)
            {
                case 0:
                    command = this.ViewModel.ViewTodayCommand;
                    break;
                case 1:
                    command = this.ViewModel.ViewYesterdayCommand;
                    break;
                // Every position other than 0 and 1 maps to year to date, so which = 2 and any
                // larger index land here.
                default:
                    command = this.ViewModel.ViewYearToDateCommand;
                    break;
            }

            // A missing command or one whose CanExecute returns false is not run, and the dialog
            // still closes.
            if(command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }

            // The dialog is dismissed after any tap, whether or not a command ran.
            dialog.Dismiss();
        }
    }
}
