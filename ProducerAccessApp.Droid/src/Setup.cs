/*
 * Android start-up configuration for the MvvmCross app: it creates the shared App, adds
 * Android-specific binding value converters and a TextView text-colour binding, and makes the
 * assembly holding the custom recycler view available for view lookup. After base initialisation
 * it registers the background upload types and starts the upload message receiver at once. The
 * view presenter it builds is registered as two services, so navigation and current-view-model
 * queries go through one object.
 */
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using ProducerAccessApp.Core;
using ProducerAccessApp.Core.Extensions;
using ProducerAccessApp.Core.Messages;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Droid.BindingTarget;
using ProducerAccessApp.Droid.BindingValueConverters;
using ProducerAccessApp.Droid.Presenter;
using ProducerAccessApp.Droid.Services;
using ProducerAccessApp.Droid.Views;

namespace ProducerAccessApp.Droid
{
    public class Setup : MvxAppCompatSetup
    {
        public Setup(Context applicationContext)
            : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override void InitializeLastChance()
        {
            // Base initialisation runs first so the container and core services exist before the
            // registrations below.
            base.InitializeLastChance();

            // Registered as a type, not a singleton, so each resolve builds a new instance.
            Mvx.RegisterType<BackgroundUploadService, BackgroundUploadService>();
            Mvx.ConstructAndRegisterSingleton<IStartBackgroundUploadMessageReceiver, DroidStartBackgroundUploadMessageReceiver>();
            // Resolving right after registration builds the singleton and starts it during setup.
            Mvx.Resolve<IStartBackgroundUploadMessageReceiver>().Start();
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);

            // Shared converters go in first; AddOrOverwrite then replaces any shared converter
            // registered under the same name.
            registry.RegisterSharedValueConverters();
            // Each string key is the converter name used in binding expressions; the converters
            // given ApplicationContext take it in their constructors.
            registry.AddOrOverwrite("MenuItemType", new MenuItemTypeValueConverter(ApplicationContext));
            registry.AddOrOverwrite("MenuItemTypeIcon", new MenuItemTypeIconValueConverter(ApplicationContext));
            registry.AddOrOverwrite("CheckedIcon", new CheckedIconValueConverter());
            registry.AddOrOverwrite("WarningTextColor", new WarningTextColorValueConverter());
            registry.AddOrOverwrite("InvertedWarningTextColor", new InvertedWarningTextColorValueConverter());
            registry.AddOrOverwrite("SettingsMenuItemType", new SettingsMenuItemTypeValueConverter(ApplicationContext));
            registry.AddOrOverwrite("LocationStatusIcon", new LocationStatusIconValueConverter());
            registry.AddOrOverwrite("LocationStatusColor", new LocationStatusColorValueConverter());
            registry.AddOrOverwrite("ScaleTicketStatus", new ScaleTicketStatusValueConverter(ApplicationContext));
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Maps a "TextColor" binding target on any TextView to the custom target binding.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TextColor", textView => new MvxTextViewTextColorTargetBinding(textView)));
            base.FillTargetFactories(registry);
        }

        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                var assemblies = new List<Assembly>(base.AndroidViewAssemblies);
                // The assembly holding the custom views is added so layouts can name those views
                // for MvvmCross to resolve.
                assemblies.Add(typeof(MvxRecyclerEmptySupportView).Assembly);
                return assemblies;
            }
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MemberAccessPresenter(AndroidViewAssemblies);
            // The same presenter instance is registered under both interfaces, so code asking for
            // the current view model reaches the object that shows the views.
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            Mvx.RegisterSingleton<ICurrentViewModelService>(presenter);

            return presenter;
        }
    }
}
