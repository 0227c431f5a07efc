// Replacement for MvvmCross 5's Android setup (stand-in, see README): MvxAndroidSetup / MvxAppCompatSetup,
// MvxAndroidSetupSingleton (finds the app's Setup class and runs it once per app process), the Android
// globals, the top-activity tracker and the main-thread and view dispatchers on the host's UI thread.
// The setup also registers what MvvmCross's Messenger and Json plugins would (IMvxMessenger, IMvxJsonConverter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;
using MvvmCross.Platform.Platform;
using MvvmCross.Plugins.Messenger;
using Stubs.Android;

namespace MvvmCross.Platform.Droid
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }
        Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }
}

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The top of the device's activity stack.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => AndroidDevice.TopActivity;
    }
}

namespace MvvmCross.Droid.Views
{
    /// <summary>Runs actions on the host's UI thread: inline when already there.</summary>
    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maybeAsync = true)
        {
            if (MainThread.IsMainThread) action();
            else if (maybeAsync) MainThread.Post(action);
            else MainThread.Send(action);
            return true;
        }
    }

    /// <summary>Hands the core's requests and hints to the presenter on the UI thread.</summary>
    public class MvxAndroidViewDispatcher : MvxAndroidMainThreadDispatcher, IMvxViewDispatcher
    {
        readonly IMvxViewPresenter _presenter;

        public MvxAndroidViewDispatcher(IMvxViewPresenter presenter) { _presenter = presenter; }

        public bool ShowViewModel(MvxViewModelRequest request) => RequestMainThreadAction(() => _presenter.Show(request));

        public bool ChangePresentation(MvxPresentationHint hint) => RequestMainThreadAction(() => _presenter.ChangePresentation(hint));
    }
}

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup : IMvxAndroidGlobals
    {
        protected MvxAndroidSetup(Context applicationContext) { ApplicationContext = applicationContext; }

        public Context ApplicationContext { get; }

        public string ExecutableNamespace => GetType().Namespace;

        public Assembly ExecutableAssembly => GetType().Assembly;

        /// <summary>Container, platform services, presenter and dispatchers, the app, converters, targets, then InitializeLastChance.</summary>
        public virtual void Initialize()
        {
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton<IMvxLogProvider>(new MvxTraceLogProvider());
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            // The Messenger and Json plugins of MvvmCross, registered here.
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.RegisterSingleton<IMvxJsonConverter>(new MvvmCross.Plugins.Json.MvxJsonConverter());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());

            var converters = new MvxValueConverterRegistry();
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            Mvx.RegisterSingleton<IMvxValueConverterLookup>(converters);
            var targets = new MvxTargetBindingFactoryRegistry();
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targets);

            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewDispatcher(presenter));

            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();

            FillValueConverters(converters);
            FillTargetFactories(targets);
            InitializeLastChance();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeLastChance() { }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) { }

        /// <summary>The Android targets: Text, Click, Checked, Visible, Hidden, Enabled, DrawableId.</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) => MvxAndroidTargetFactories.Register(registry);

        /// <summary>Where activities and fragments are looked for: the app's assembly and this one.</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly, typeof(MvxAndroidSetup).Assembly };

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
    }

    /// <summary>One setup per app process: the app's Setup class (a subclass of MvxAndroidSetup in the app).</summary>
    public class MvxAndroidSetupSingleton
    {
        static readonly object _lock = new object();
        static MvxAndroidSetupSingleton _instance;
        readonly MvxAndroidSetup _setup;
        bool _initialized;

        static MvxAndroidSetupSingleton()
        {
            // A new app process on the device starts without the old setup.
            AndroidDevice.ProcessStarting += () => { lock (_lock) _instance = null; };
        }

        MvxAndroidSetupSingleton(MvxAndroidSetup setup) { _setup = setup; }

        public MvxAndroidSetup Setup => _setup;

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    var type = FindSetupType() ?? throw new InvalidOperationException("No Setup class (a subclass of MvxAndroidSetup) in the app");
                    _instance = new MvxAndroidSetupSingleton((MvxAndroidSetup)Activator.CreateInstance(type, applicationContext));
                }
                return _instance;
            }
        }

        public void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized) return;
                _initialized = true;
                _setup.Initialize();
            }
        }

        static Type FindSetupType()
        {
            var assemblies = new[] { AndroidDevice.AppAssembly }.Where(a => a != null)
                .Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            var candidates = assemblies.Distinct().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null).ToList();
            return candidates.FirstOrDefault(t => t.Name == "Setup") ?? candidates.FirstOrDefault();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public abstract class MvxAppCompatSetup : MvvmCross.Droid.Platform.MvxAndroidSetup
    {
        protected MvxAppCompatSetup(Context applicationContext) : base(applicationContext) { }

        protected override IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAppCompatViewPresenter(AndroidViewAssemblies);
    }
}
