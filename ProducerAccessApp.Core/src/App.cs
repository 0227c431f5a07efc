/*
 * Maps each service interface to its implementation so the MvvmCross container can build services
 * and view models by constructor injection, then sets the login view model as the first screen.
 * Because every registration here is lazy, nothing is built while this method runs. The order of
 * the lines does not decide the order in which services are built: each service, and whatever its
 * constructor asks for, is created when something first resolves it.
 */
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Device;
using ProducerAccessApp.Core.Services.Documents;
using ProducerAccessApp.Core.Services.Invoicing;
using ProducerAccessApp.Core.Services.ModuleTracking;
using ProducerAccessApp.Core.Services.PushNotification;
using ProducerAccessApp.Core.Services.Settings;
using ProducerAccessApp.Core.Services.Skt;
using ProducerAccessApp.Core.ViewModels;

namespace ProducerAccessApp.Core
{
    /// <summary>
    /// Registers the core's services, each as a lazy singleton behind its interface, and starts at
    /// the login screen.
    /// </summary>
    public class App : MvxApplication
    {
        /// <summary>
        /// Everything resolved later, including every view model's constructor arguments, relies on
        /// these registrations being in place first.
        /// </summary>
        public override void Initialize()
        {
            Mvx.LazyConstructAndRegisterSingleton<ICacheStore, CacheStore>();
            Mvx.LazyConstructAndRegisterSingleton<ISecureCacheStore, SecureCacheStore>();
            Mvx.LazyConstructAndRegisterSingleton<IRestApiConfig, RestApiConfig>();
            Mvx.LazyConstructAndRegisterSingleton<ISecurityService, SecurityService>();
            Mvx.LazyConstructAndRegisterSingleton<IProducersService, ProducersService>();
            Mvx.LazyConstructAndRegisterSingleton<ICropYearsService, CropYearsService>();
            Mvx.LazyConstructAndRegisterSingleton<IAccountsService, AccountsService>();
            // CallInService and BackgroundUploadQueueService use each other. The queue resolves
            // CallInService only when it uploads, so building either one does not recurse.
            Mvx.LazyConstructAndRegisterSingleton<ICallInService, CallInService>();
            Mvx.LazyConstructAndRegisterSingleton<IModuleInfoService, ModuleInfoService>();
            Mvx.LazyConstructAndRegisterSingleton<IBackgroundUploadQueueService, BackgroundUploadQueueService>();
            Mvx.LazyConstructAndRegisterSingleton<IStatementsService, StatementService>();
            Mvx.LazyConstructAndRegisterSingleton<IPaymentsService, PaymentsService>();
            Mvx.LazyConstructAndRegisterSingleton<ISignatureRequestService, SignatureRequestService>();
            Mvx.LazyConstructAndRegisterSingleton<IDeviceRegistrationService, DeviceRegistrationService>();
            Mvx.LazyConstructAndRegisterSingleton<IPushNotificationService, PushNotificationService>();
            Mvx.LazyConstructAndRegisterSingleton<INotificationOpenService, NotificationOpenService>();
            Mvx.LazyConstructAndRegisterSingleton<IPushNotificationDataHandlerService, PushNotificationDataHandlerService>();
            Mvx.LazyConstructAndRegisterSingleton<IAlertsProfileService, AlertsProfileService>();
            Mvx.LazyConstructAndRegisterSingleton<IEmailSettingsService, EmailSettingsService>();
            Mvx.LazyConstructAndRegisterSingleton<IFuturesAlertProfileService, FuturesAlertProfileService>();
            Mvx.LazyConstructAndRegisterSingleton<ITextNumberSettingsService, TextNumberSettingsService>();
            // Unlike the registrations above, this one takes a factory. UserDialogs.Instance is
            // read when IUserDialogs is first resolved, and that one result is kept.
            Mvx.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            // Comes after the registrations, so the login view model's dependencies can be
            // resolved when app start navigates to it.
            RegisterNavigationServiceAppStart<LoginViewModel>();
        }
    }
}
