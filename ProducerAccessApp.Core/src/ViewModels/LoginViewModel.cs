/*
 * Drives the login screen. On start it skips straight to Home when a session already exists.
 * Otherwise the login command is enabled only while the device is online. A successful login
 * registers the device and push token, and failures there are ignored. It then sends a
 * presentation hint, opens Accounts, detaches the connectivity handler and closes itself. A failed
 * login only shows an error message.
 */
using IdentityModel.OidcClient.WebView;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using ProducerAccessApp.Core.ViewModels.Skt;
using MvvmCross.Core.Navigation;
using Plugin.Connectivity;
using ProducerAccessApp.Core.ViewModels.PresentationHints;
using ProducerAccessApp.Core.Services.Device;
using ProducerAccessApp.Core.Services.PushNotification;

namespace ProducerAccessApp.Core.ViewModels
{
	public class LoginViewModel : MvxViewModel
	{

		readonly ISecurityService _securityService;
        readonly IMvxNavigationService _navigationService;
		readonly IDeviceRegistrationService _deviceRegistrationService;
		readonly IPushNotificationService _pushNotificationService;
        readonly MvxAsyncCommand _loginCommand;

		bool _loginCanRun;
		string _errorMessage = "";

		public LoginViewModel(
				ISecurityService securityService,
                IMvxNavigationService navigationService,
				IDeviceRegistrationService deviceRegistrationService,
				IPushNotificationService pushNotificationService)
		{
			_securityService = securityService;
            _navigationService = navigationService;
			_deviceRegistrationService = deviceRegistrationService;
			_pushNotificationService = pushNotificationService;

			// The command's can-execute reads _loginCanRun, which SetLoginCanRun keeps in step
			// with connectivity.
			_loginCommand = new MvxAsyncCommand(Login, () => _loginCanRun);
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			// When already logged in, the connectivity check is never set up, so no handler is
			// left attached.
			if (await _securityService.IsLoggedInAsync())
			{
                await _navigationService.Navigate<HomeViewModel>();
				// The view closes itself after navigating, before the connectivity hook below is
				// attached.
				Close(this);
				return;
			}

			SetupConnectivityCheck();
		}

		/// <summary>
		/// Passes straight through to the security service, which presumably uses it to show the
		/// login page.
		/// </summary>
		public IWebView WebView
		{
			get
			{
				return _securityService.WebView;
			}
			set
			{
				_securityService.WebView = value;
			}
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { SetProperty(ref _errorMessage, value); }
		}

		public ICommand LoginCommand
		{
			get { return _loginCommand; }
		}

		async Task Login()
		{
			// Only result.Success is checked; any other detail of the result is not shown to the
			// user.
			var result = await _securityService.LoginAsync();
			if (result.Success)
			{
				ErrorMessage = "Logged in...";

				try
				{
					// register the device and try and upload the push notification registration
					await _deviceRegistrationService.RegisterDeviceAsync();
					await _pushNotificationService.EnsureRegistrationUploadedAsync();
				}
				catch
				{
					//completely expected to fail in disconnected environments
				}

				// Runs even when device or push registration threw, because that exception is
				// swallowed above.
				ChangePresentation(new LoginSuccessfulPresentationHint());

                await _navigationService.Navigate<AccountsViewModel>();
				// Unsubscribed before closing so a closed view model no longer reacts to
				// connectivity changes.
				CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
				Close(this);
			}
			else
			{
				ErrorMessage = "Login Failed - unable to contact login server";
			}
		}

		void SetupConnectivityCheck()
		{
			// Seeds the command state from the current connection before any change event arrives.
			SetLoginCanRun(CrossConnectivity.Current.IsConnected);
			// Detached when a login closes this view model.
			CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
		}

		void SetLoginCanRun(bool loginCanRun)
		{
			_loginCanRun = loginCanRun;
			// Bound controls re-query CanExecute only after this is raised.
			_loginCommand.RaiseCanExecuteChanged();

			if (loginCanRun)
			{
				// Each connectivity change overwrites the message, so a "Login Failed" text is
				// cleared once the device is online again.
				ErrorMessage = string.Empty;
			}
			else
			{
				ErrorMessage = "Offline - cannot login";
			}
		}

		void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
		{
			SetLoginCanRun(e.IsConnected);
		}
	}
}
