// Replacement for MvvmCross 5's Android views (stand-in, see README): MvxAppCompatActivity(<TViewModel>),
// MvxSplashScreenAppCompatActivity, MvxFragment(<TViewModel>) (support v4) and IMvxFragmentView. An activity
// ensures the setup, loads its view model in OnCreate (the instance the presenter passed with the intent, else
// one built for its view-model type) and binds the layout SetContentView inflates. A fragment is given its view
// model by the presenter; its bindings end with its view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxFragmentView : IMvxView, IMvxBindingContextOwner
    {
        object DataContext { get; set; }
    }

    public interface IMvxFragmentView<TViewModel> : IMvxFragmentView, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }

    /// <summary>Hands view-model instances to the activities the presenter starts (through an intent extra).</summary>
    public static class MvxViewModelHandoff
    {
        public const string InstanceKeyExtra = "MvxViewModelInstanceKey";
        /// <summary>
        /// In this stub the MvxLaunchData extra holds only the view-model type's assembly-qualified
        /// name, where MvvmCross stores the whole serialized request. Load therefore builds a new
        /// MvxViewModelRequest from the type alone, so any parameters of the original request do
        /// not reach a view model created there.
        /// </summary>
        public const string ViewModelTypeExtra = "MvxLaunchData";
        static readonly Dictionary<string, IMvxViewModel> _pending = new Dictionary<string, IMvxViewModel>();
        static int _next;

        public static void Put(Intent intent, MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest instance && instance.ViewModelInstance != null)
            {
                lock (_pending)
                {
                    // Each handed-over instance gets a fresh counter key and is removed when Load
                    // takes it. An instance whose activity never loads it stays in _pending.
                    var key = (++_next).ToString();
                    _pending[key] = instance.ViewModelInstance;
                    intent.PutExtra(InstanceKeyExtra, key);
                }
            }
            if (request.ViewModelType != null) intent.PutExtra(ViewModelTypeExtra, request.ViewModelType.AssemblyQualifiedName);
        }

        /// <summary>
        /// The view model for an activity: the instance handed over with its intent, else one loaded for the
        /// intent's view-model type or the activity's own, else null.
        /// </summary>
        public static IMvxViewModel Load(Activity activity, Type fallbackType)
        {
            var extras = activity.Intent?.Extras;
            var key = extras?.GetString(InstanceKeyExtra);
            if (key != null)
                lock (_pending)
                    if (_pending.TryGetValue(key, out var vm))
                    {
                        _pending.Remove(key);
                        return vm;
                    }
            var typeName = extras?.GetString(ViewModelTypeExtra);
            var type = (typeName != null ? Type.GetType(typeName) : null) ?? fallbackType;
            if (type == null) return null;
            return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(type), null);
        }

        /// <summary>The view-model type an IMvxView&lt;T&gt; view class declares, or null.</summary>
        public static Type ViewModelTypeOf(Type viewType)
            => viewType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxView<>))?.GetGenericArguments()[0];
    }

    /// <summary>What an Mvx activity does on create and resume.</summary>
    internal static class MvxActivityHelper
    {
        public static void OnCreate(Activity activity, IMvxAndroidView view)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(activity.ApplicationContext).EnsureInitialized();
            if (view.BindingContext == null) view.BindingContext = new MvxAndroidBindingContext(activity);
            if (view.ViewModel == null)
                view.ViewModel = MvxViewModelHandoff.Load(activity, MvxViewModelHandoff.ViewModelTypeOf(activity.GetType()));
        }

        public static View Inflate(IMvxAndroidView view, int layoutResId) => view.BindingInflate(layoutResId, null);

        public static void OnResume(Activity activity)
        {
            if (Mvx.TryResolve(out IMvxAndroidViewPresenter presenter) && presenter is MvxAndroidViewPresenter p)
                p.OnActivityResumed(activity);
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    using MvvmCross.Droid.Views;

    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView
    {
        IMvxViewModel _viewModel;

        public MvxAppCompatActivity() { BindingContext = new MvxAndroidBindingContext(this); }

        protected MvxAppCompatActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MvxActivityHelper.OnCreate(this, this);
        }

        public override void SetContentView(int layoutResID) => SetContentView(MvxActivityHelper.Inflate(this, layoutResID));

        protected override void OnResume()
        {
            base.OnResume();
            MvxActivityHelper.OnResume(this);
        }

        protected override void OnDestroy()
        {
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>
    /// The launcher: shows its (unbound) layout, ensures the setup, and on its first resume runs the app's
    /// start through TriggerFirstNavigate.
    /// </summary>
    public abstract class MvxSplashScreenAppCompatActivity : Android.Support.V7.App.AppCompatActivity
    {
        readonly int _layoutId;
        bool _navigated;

        protected MvxSplashScreenAppCompatActivity(int resourceId = 0) { _layoutId = resourceId; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (_layoutId != 0) SetContentView(_layoutId);
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_navigated) return;
            _navigated = true;
            TriggerFirstNavigate();
        }

        protected virtual void TriggerFirstNavigate() => Mvx.Resolve<IMvxAppStart>().Start();
    }
}

namespace MvvmCross.Droid.Support.V4
{
    using MvvmCross.Droid.Views;

    /// <summary>A support fragment with a view model (set by the presenter) and the bindings of its view.</summary>
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxFragmentView
    {
        IMvxViewModel _viewModel;

        public MvxFragment() { BindingContext = new MvxAndroidBindingContext(null); }

        protected MvxFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(Activity?.ApplicationContext ?? Android.App.Application.Context).EnsureInitialized();
            if (BindingContext is IMvxAndroidBindingContext context) context.Context = Activity;
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            BindingContext?.ClearAllBindings();
            base.OnDestroyView();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment, IMvxFragmentView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
