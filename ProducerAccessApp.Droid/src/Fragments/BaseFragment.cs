/*
 * Three layers of abstract fragment bases. The first inflates FragmentLayoutId with MvvmCross
 * binding and sets the activity title, and the generic one types the view model.
 * BaseOnlineFragment binds Online to the view model and shows a warning Snackbar when it turns
 * false. The list variant also wires a recycler's empty view and a loading or no-records text.
 * Each OnCreateView calls its base first, so later layers search the view the first one inflated.
 */
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Droid.Extensions;
using ProducerAccessApp.Droid.Views;
using System;
using Android.App;

namespace ProducerAccessApp.Droid.Fragments
{
    public abstract class BaseFragment : MvxFragment
    {
        protected BaseFragment()
        {
            // Keeps this fragment instance across configuration changes such as rotation, so its
            // fields survive while its view is rebuilt.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The base result is discarded; this binding inflation is what attaches the layout's
            // bindings to the view model, and the null root leaves attaching the view to the
            // fragment manager.
            var self = this.BindingInflate(FragmentLayoutId, null);

            Activity.Title = Title;

            return self;
        }

        #region Properties

        protected abstract int FragmentLayoutId { get; }

        protected abstract string Title { get; }

        #endregion
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment, IMvxFragmentView<TViewModel>, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected BaseFragment()
        {
        }
        public TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public abstract class BaseOnlineFragment<TViewModel> : BaseFragment<TViewModel> where TViewModel : class, IMvxViewModel, IOnlineViewModel
    {
        private bool _online = true;
        private ViewGroup _parent;

        protected BaseOnlineFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Stored before the binding below is applied, so an initial Online value of false
            // already has a Snackbar anchor; a null container means no Snackbar is shown.
            _parent = container;

            var set = this.CreateBinding();
            set.For(v => v.Online).To("Online");
            set.Apply();

            return view;
        }

        public bool Online
        {
            get => _online;
            set
            {
                _online = value;

                if (!_online && _parent != null)
                {
                    Snackbar.Make(_parent, OfflineMessage, Snackbar.LengthLong).SetWarningTheme(Context).Show();
                }
            }
        }

        protected virtual string OfflineMessage => GetString(Resource.String.you_are_currently_offline);
    }

    public abstract class BaseOnlineListWithEmptySupportFragment<TViewModel> : BaseOnlineFragment<TViewModel> where TViewModel : class, IMvxViewModel, IOnlineViewModel
    {
        protected abstract int RecyclerEmptySupportViewId { get; }
        protected virtual int NoRecordsViewId => Resource.Id.no_records;
        protected virtual int NoRecordsTextViewId => Resource.Id.no_records_text;

        protected virtual string LoadingMessage => GetString(Resource.String.loading);
        protected virtual string NoRecordsMessage => GetString(Resource.String.no_records_found);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var noRecordsView = view.FindViewById(NoRecordsViewId);

            if (view.FindViewById(RecyclerEmptySupportViewId) is MvxRecyclerEmptySupportView recyclerView)
            {
                recyclerView.EmptyView = noRecordsView;
            }

            // Builds a binding description such as If(InitializationComplete, "None", "Wait") for
            // messages None and Wait, so the text shows the loading message until the view model
            // reports initialization complete; the messages sit inside double quotes, so they must
            // not contain one.
            var noRecordsText = $"If(InitializationComplete, \"{NoRecordsMessage}\", \"{LoadingMessage}\")";

            if (view.FindViewById(NoRecordsTextViewId) is TextView noRecordsTextView)
            {
                this.CreateBinding(noRecordsTextView).SourceDescribed(noRecordsText).Apply();
            }

            return view;
        }
    }
}
