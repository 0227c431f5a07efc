/*
 * Screen for adding a call-in. It binds four view-model values to fragment properties whose
 * setters update the UI directly, and turns the menu's save item into the view model's AddCommand.
 * The label switches between union-pieces and modules text. The location icon is tinted from a
 * color resource chosen by the LocationStatusColor converter. Location errors and upload messages
 * appear as long snackbars. The views the setters touch are cached in OnCreateView before the
 * bindings are applied.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Views.Attributes;
using ProducerAccessApp.Core.ViewModels;
using ProducerAccessApp.Core.ViewModels.ModuleTracking;
using ProducerAccessApp.Droid.Extensions;
using ProducerAccessApp.Droid.Views;
using System;

namespace ProducerAccessApp.Droid.Fragments.ModuleTracking
{
    [MvxFragmentPresentation(typeof(HomeViewModel), Resource.Id.container_content, true, FragmentContentId = Resource.Id.container_content)]
    public class AddCallInFragment : BaseOnlineFragment<AddCallInViewModel>
    {
        /// <summary>
        /// Can be null if the view or the id lookup fails; the RecordModulePiecesCount setter
        /// checks for that.
        /// </summary>
        private TextView _modulesToAddLabelTextView;
        private ImageView _locationStatusIcon;

        private bool _recordModulePiecesCount;
        /// <summary>
        /// Android color resource id produced by the converter; zero means no tint.
        /// </summary>
        private int _locationStatusIconTintColorId;
        string _locationErrorMessage;
        string _addCallInMessage;

        protected override int FragmentLayoutId => Resource.Layout.fragment_add_call_in;

        protected override string Title => GetString(Resource.String.shared_title_call_in);

        public AddCallInFragment()
        {
            // Required for Android to call OnCreateOptionsMenu and OnOptionsItemSelected on this
            // fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Views are fetched before set.Apply, so setters that run when the bindings push their
            // first values can already use them.
            _modulesToAddLabelTextView = view?.FindViewById(Resource.Id.modulesToAddLabel) as TextView;

            _locationStatusIcon = view?.FindViewById(Resource.Id.locationStatusIcon) as ImageView;

            var set = this.CreateBindingSet<AddCallInFragment, AddCallInViewModel>();

            set.Bind(this)
               .For(f => f.LocationErrorMessage)
               .To(vm => vm.LocationError);

            set.Bind(this)
               .For(f => f.AddCallInMessage)
               .To(vm => vm.UploadMessage);

            set.Bind(this)
               .For(f => f.RecordModulePiecesCount)
               .To(vm => vm.RecordModulePiecesCount);

            // The converter maps the status to a color resource id, and the setter resolves that
            // id to an actual color.
            set.Bind(this)
                .For(f => f.LocationStatusIconTintColorId)
                .To(vm => vm.LocationStatus)
                .WithConversion("LocationStatusColor");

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
                    // CanExecute is checked first, so a save tap while the command is unavailable
                    // does nothing.
                    if (ViewModel.AddCommand.CanExecute(null))
                    {
                        ViewModel.AddCommand.Execute(null);
                    }
                    break;
            }
            // Base handling runs for every item, including save, after the command has run.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnDetach()
        {
            base.OnDetach();
        }

        /// <summary>
        /// True shows the union-pieces label and false shows the modules label. The value is stored
        /// even when the label view is missing.
        /// </summary>
        public bool RecordModulePiecesCount
        {
            get { return _recordModulePiecesCount; }
            set
            {
                _recordModulePiecesCount = value;
                if (_modulesToAddLabelTextView != null)
                {
                    if (_recordModulePiecesCount)
                    {
                        _modulesToAddLabelTextView.Text = GetString(Resource.String.shared_union_pieces_to_add);
                    }
                    else
                    {
                        _modulesToAddLabelTextView.Text = GetString(Resource.String.shared_modules_to_add);
                    }
                }
            }
        }

        public int LocationStatusIconTintColorId
        {
            get { return _locationStatusIconTintColorId; }
            set
            {
                _locationStatusIconTintColorId = value;
                // Any exception in this block, whether from the color lookup or a null icon view,
                // is swallowed. The icon then stays as the last completed step left it.
                try
                {
                    // Zero clears any existing tint.
                    if (_locationStatusIconTintColorId == 0)
                    {
                        _locationStatusIcon.ClearColorFilter();
                    }
                    var color = ContextCompat.GetColor(Context, _locationStatusIconTintColorId);
                    // Rebuilding the color from its red, green and blue parts drops the alpha. For
                    // example, a half-transparent red 0x80FF0000 tints as opaque 0xFFFF0000.
                    Color opaqueColor = Color.Rgb(Color.GetRedComponent(color), Color.GetGreenComponent(color), Color.GetBlueComponent(color));
                    _locationStatusIcon.SetColorFilter(opaqueColor);
                }
                catch (Exception)
                {
                }
            }
        }

        public string LocationErrorMessage
        {
            get { return _locationErrorMessage; }
            set
            {
                _locationErrorMessage = value;
                // A null or empty message clears the stored value without showing anything, and so
                // does one bound before the view exists.
                if (!string.IsNullOrEmpty(_locationErrorMessage) && View != null)
                {
                    // The snackbar is anchored on the parent of the fragment's root view.
                    Snackbar.Make(View.Parent as ViewGroup, _locationErrorMessage, Snackbar.LengthLong)
                            .SetDefaultTheme(Context).Show();
                }
            }
        }

        public string AddCallInMessage
        {
            get { return _addCallInMessage; }
            set
            {
                _addCallInMessage = value;
                // A null or empty message is stored but shows no snackbar, nor does one bound before
                // the view exists.
                if (!string.IsNullOrEmpty(_addCallInMessage) && View != null)
                {
                    Snackbar.Make(View.Parent as ViewGroup, _addCallInMessage, Snackbar.LengthLong)
                            .SetDefaultTheme(Context).Show();
                }
            }
        }
    }
}
