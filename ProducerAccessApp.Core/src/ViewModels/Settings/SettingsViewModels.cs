/*
 * Settings screens for an MvvmCross app: a main menu that opens the email, mobile number, alerts
 * and futures alert screens or logs out, plus those detail screens and their list item models. The
 * detail screens check Online in Initialize: when online they load data from a service into
 * bindable properties or collections, and when offline they close themselves. Lazily created
 * commands send edits back through the same service, and a screen closes only when the service
 * reports UploadResult.Completed. Futures commodity profiles are turned into item view models with
 * Selected flags and rebuilt from them on update. Number rows hand deletion to their parent, and
 * added numbers arrive as a messenger message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using MemberAccess.Core.Models.Settings;
using MemberAccess.Core.Models.Settings.Alerts;

using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Logging;
using MvvmCross.Plugins.Messenger;

using MvvmValidation;

using ProducerAccessApp.Core.Collections;
using ProducerAccessApp.Core.Extensions;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Models.Settings;
using ProducerAccessApp.Core.Security;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Device;
using ProducerAccessApp.Core.Services.PushNotification;
using ProducerAccessApp.Core.Services.Settings;
using ProducerAccessApp.Core.Validation;
using ProducerAccessApp.Core.ViewModels.PresentationHints;
using ProducerAccessApp.Core.ViewModels.Settings.Messages;

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// Edits the single email address: Initialize loads it, the validator checks it, and Save sends
	/// it through IEmailSettingsService. Errors maps a property name to its current validation
	/// message.
	/// </summary>
	public class EmailSettingsViewModel : BaseOnlineViewModel
	{
		#region Private Properties

		private readonly IEmailSettingsService _emailSettingsService;

		private ValidationHelper _validator;

		private string _emailAddress;

		private MvxAsyncCommand _saveCommand;

		private bool _saving;
		private string _saveMessage;

		#endregion

		#region Constructors

		public EmailSettingsViewModel(IEmailSettingsService emailSettingsService)
		{
			_emailSettingsService = emailSettingsService;
			// Errors is created before the validator is wired, because OnValidationResultChanged
			// writes into it.
			Errors = new ObservableDictionary<string, string>();
			InitializeValidator();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// InitializationComplete is set only after a successful fetch. A failed fetch leaves the
		/// screen open with an error message, while offline the screen closes at once with no
		/// delay.
		/// </summary>
		public async override Task Initialize()
		{
			if (Online)
			{
				try
				{
					EmailSettings emailSettings = await _emailSettingsService.GetEmailSettings();
					EmailAddress = emailSettings.EmailAddress;
					SaveMessage = "";
					InitializationComplete = true;
				}
				catch (Exception)
				{
					SaveMessage = "Unable to retrieve email address";
				}
			}
			else
			{
				SaveMessage = "Email Settings unavailable offline";
				Close(this);
			}
		}

		#endregion

		#region Public Properties

		public string EmailAddress
		{
			get { return _emailAddress; }
			set { SetProperty(ref _emailAddress, value); }
		}

		public ObservableDictionary<string, string> Errors { get; private set; }

		public ICommand SaveCommand
		{
			get
			{
				// The command is built on first read and then reused, so every binding gets the
				// same instance.
				_saveCommand = _saveCommand ?? new MvxAsyncCommand(Save);
				return _saveCommand;
			}
		}

		public bool Saving
		{
			get { return _saving; }
			private set { SetProperty(ref _saving, value); }
		}

		public string SaveMessage
		{
			get { return _saveMessage; }
			private set { SetProperty(ref _saveMessage, value); }

		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Two rules guard EmailAddress: an empty value fails the required rule, and a non-empty
		/// value must also pass EmailValidation.IsValidEmail.
		/// </summary>
		private void InitializeValidator()
		{
			_validator = new ValidationHelper();

			_validator.AddRequiredRule(() => EmailAddress, "Email Address is required");
			_validator.AddRule(nameof(EmailAddress), () =>
			{
				return RuleResult.Assert(EmailValidation.IsValidEmail(EmailAddress), "Invalid Email Address");
			});

			_validator.ResultChanged += OnValidationResultChanged;
		}

		private async Task Save()
		{
			// Invalid input returns here without calling the service, and the messages reach the
			// view through Errors.
			if (Validate())
			{
				var saveSettings = new EmailSettings { EmailAddress = EmailAddress };
				var uploadResult = await _emailSettingsService.UpdateEmailSettings(saveSettings);

				if (uploadResult == UploadResult.Completed)
				{
					SaveMessage = "Email Address Updated";
					// Closes only on Completed; any other result keeps the screen open so the
					// address can be corrected.
					Close(this);
				}
				else
				{
					SaveMessage = "Email Address Update Failed";
				}
			}
		}

		private void OnValidationResultChanged(object sender, ValidationResultChangedEventArgs e)
		{
			// Errors is cleared and then rebuilt from the whole result, so a property that has
			// become valid loses its old message instead of keeping it.
			Errors.Clear();
			Errors.AddRange(_validator.GetResult().AsDictionary());
		}

		private bool Validate()
		{
			// ValidateAll runs every rule, and a change in the result raises ResultChanged, which
			// refreshes Errors before IsValid is read.
			return _validator.ValidateAll().IsValid;
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// Shows the futures alert profile as one flag plus a list of commodity items. Update builds a
	/// new FuturesAlertProfile from the current item state rather than changing the fetched one.
	/// </summary>
	public class FuturesAlertSettingsViewModel : BaseOnlineViewModel
	{
		#region Private Properties

		private readonly IFuturesAlertProfileService _futuresProfileService;
		private readonly IUserDialogs _userDialogs;
		private readonly IMvxLog _log;

		/// <summary>
		/// Assigned and read only in Initialize, and Update never touches it.
		/// </summary>
		private FuturesAlertProfile _profile;

		private bool _combineCommoditiesIntoOneMessage;

		private MvxAsyncCommand _updateCommand;
		private CommandStatus _updateCommandStatus;
		#endregion

		#region Constructor

		public FuturesAlertSettingsViewModel(IFuturesAlertProfileService futuresProfileService, IUserDialogs userDialogs, IMvxLogProvider logProvider)
		{
			_futuresProfileService = futuresProfileService;
			_userDialogs = userDialogs;
			_log = logProvider.GetLogFor<FuturesAlertSettingsViewModel>();
			Commodities = new MvxObservableCollection<FuturesCommodityItem>();
		}
		#endregion

		#region View Model Methods

		public override async Task Initialize()
		{
			if (Online)
			{
				_profile = await _futuresProfileService.GetFuturesAlertProfile();
				CombineCommoditiesIntoOneMessage = _profile.CombineCommoditiesIntoOneMessage;
				// Each commodity profile becomes one editable item, in the same order the service
				// returned them.
				foreach (FuturesCommodityProfile commodity in _profile.Commodities)
				{
					Commodities.Add(FuturesCommodityItem.FromProfile(commodity));
				}
			}
			else
			{
				// Offline, the screen waits half a second before closing itself.
				await Task.Delay(500);
				Close(this);
			}
		}

		#endregion

		#region Public Properties

		public bool CombineCommoditiesIntoOneMessage
		{
			get { return _combineCommoditiesIntoOneMessage; }
			set { SetProperty(ref _combineCommoditiesIntoOneMessage, value); }
		}

		public MvxObservableCollection<FuturesCommodityItem> Commodities { get; private set; }

		public ICommand UpdateCommand
		{
			get
			{
				_updateCommand = _updateCommand ?? new MvxAsyncCommand(Update);
				return _updateCommand;
			}
		}
		
		public CommandStatus UpdateCommandStatus
		{
			get { return _updateCommandStatus; }
			set { SetProperty(ref _updateCommandStatus, value); }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// UpdateCommandStatus goes to Running, then to Success or Fail. Any result other than
		/// Completed, or any exception, sets Fail and keeps the screen open so the user can retry.
		/// With two commodity items, the profile sent carries two commodity profiles in the same
		/// order.
		/// </summary>
		private async Task Update()
		{
			UpdateCommandStatus = CommandStatus.Running;
			var profile = new FuturesAlertProfile
			{
				CombineCommoditiesIntoOneMessage = CombineCommoditiesIntoOneMessage
			};
			foreach (FuturesCommodityItem item in Commodities)
			{
				profile.Commodities.Add(item.ToFuturesCommodityProfile());
			}
			try
			{
				UploadResult uploadResult = await _futuresProfileService.UpdateFuturesAlertProfile(profile);
				if (uploadResult == UploadResult.Completed)
				{
					UpdateCommandStatus = CommandStatus.Success;
					Close(this);
					return;
				}

				UpdateCommandStatus = CommandStatus.Fail;
			}
			catch (Exception ex)
			{
				// The exception is only logged; the user sees the failure through
				// UpdateCommandStatus.
				_log.ErrorException("Failed to update futures alert profile", ex);

				UpdateCommandStatus = CommandStatus.Fail;
			}
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// Editable form of one FuturesCommodityProfile: each allowed schedule time and month becomes
	/// an item with a Selected flag. ToFuturesCommodityProfile turns those flags back into the
	/// profile lists.
	/// </summary>
	public class FuturesCommodityItem : MvxNotifyPropertyChanged
	{
		#region Private Properties

		private string _tickerSymbol;
		private string _description;
		private bool _receiveAllMonths;
		#endregion

		#region Constructors

		/// <summary>
		/// The constructor is protected, so outside callers get instances from FromProfile, which
		/// fills the two collections created here.
		/// </summary>
		protected FuturesCommodityItem()
		{
			ScheduleTimes = new MvxObservableCollection<ScheduleTimeItem>();
			FuturesMonths = new MvxObservableCollection<FuturesMonthItem>();
		}

		#endregion

		#region Public Methods
		
		public static FuturesCommodityItem FromProfile(FuturesCommodityProfile profile)
		{
			var item = new FuturesCommodityItem
			{
				TickerSymbol = profile.TickerSymbol,

				Description = profile.Description
			};

			// Each allowed time becomes one item, and it is selected only if it also appears in
			// ScheduledTimes. A scheduled time that is not among the allowed times is dropped.
			foreach (DateTimeOffset allowedTime in profile.AllowedScheduleTimes)
			{
				item.ScheduleTimes.Add(new ScheduleTimeItem
				{
					ScheduleDateTime = allowedTime,
					Selected = profile.ScheduledTimes.Contains(allowedTime)
				});
			}

			foreach (int allowedMonth in profile.AllowedMonths)
			{
				item.FuturesMonths.Add(new FuturesMonthItem
				{
					Month = allowedMonth,

					Selected = profile.ReceiveMonths.Contains(allowedMonth)
				});
			}

			// if you don't select any months, you get all of them.
			// 10/20/2016 - if you de-select all of the months, you don't get any.
			int monthsSelectedCount = item.FuturesMonths
				.Where(fm => fm.Selected)
				.Count();
			// Example: with 3 allowed months, 0 selected and no scheduled times, ReceiveAllMonths
			// becomes true, and its setter marks all 3 months selected. With 0 selected but 1
			// scheduled time, it stays false. With 3 of 3 selected it is also true. An empty
			// AllowedMonths list with no scheduled times gives 0 == 0, so the flag is true.
			if ((monthsSelectedCount == 0 && profile.ScheduledTimes.Count == 0) || (monthsSelectedCount == item.FuturesMonths.Count))
				item.ReceiveAllMonths = true;

			return item;
		}

		/// <summary>
		/// Writes every allowed time and month back, and adds only the selected ones to
		/// ScheduledTimes and ReceiveMonths. ReceiveAllMonths is not stored, so it matters only
		/// through the month flags it has set.
		/// </summary>
		public FuturesCommodityProfile ToFuturesCommodityProfile()
		{
			var profile = new FuturesCommodityProfile
			{
				TickerSymbol = TickerSymbol,

				Description = Description
			};

			foreach (ScheduleTimeItem allowedTime in ScheduleTimes)
			{
				profile.AllowedScheduleTimes.Add(allowedTime.ScheduleDateTime);
				if (allowedTime.Selected)
					profile.ScheduledTimes.Add(allowedTime.ScheduleDateTime);
			}

			foreach (FuturesMonthItem allowedMonth in FuturesMonths)
			{
				profile.AllowedMonths.Add(allowedMonth.Month);
				if (allowedMonth.Selected)
					profile.ReceiveMonths.Add(allowedMonth.Month);
			}

			return profile;
		}
		#endregion

		#region Public Properties

		public string TickerSymbol
		{
			get { return _tickerSymbol; }
			set { SetProperty(ref _tickerSymbol, value); }
		}

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value); }
		}

		public bool ReceiveAllMonths
		{
			get { return _receiveAllMonths; }
			set
			{
				// Setting true selects every month, even when the value was already true. Setting
				// false leaves each month's selection as it was.
				SetProperty(ref _receiveAllMonths, value);
				if (_receiveAllMonths)
				{
					foreach (FuturesMonthItem item in FuturesMonths)
					{
						item.Selected = true;
					}
				}
			}
		}

		public MvxObservableCollection<ScheduleTimeItem> ScheduleTimes { get; private set; }

		public MvxObservableCollection<FuturesMonthItem> FuturesMonths { get; private set; }
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// Bindable pair of an allowed month value and whether it is selected.
	/// </summary>
	public class FuturesMonthItem : MvxNotifyPropertyChanged
	{
		#region Private Properties

		private int _month;
		private bool _selected;
		#endregion

		#region Public Properties
		
		public int Month
		{
			get { return _month; }
			set { SetProperty(ref _month, value); }
		}

		public bool Selected
		{
			get { return _selected; }
			set { SetProperty(ref _selected, value); }
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	public class ScheduleTimeItem : MvxNotifyPropertyChanged
	{
		#region Private Properties

		private bool _selected;
		private DateTimeOffset _scheduleDateTime;
		#endregion
		
		#region Public Properties
		
		public DateTimeOffset ScheduleDateTime
		{
			get { return _scheduleDateTime; }
			set
			{
				SetProperty(ref _scheduleDateTime, value);
				// Time is derived from ScheduleDateTime, so bindings to Time are told to refresh
				// on every assignment.
				RaisePropertyChanged(nameof(Time));
			}
		}

		public string Time
		{
			get
			{
				// The instant is converted to the device's time zone and formatted with the
				// current culture's short time pattern; under en-US, 14:30 local shows as "2:30
				// PM".
				var time = ScheduleDateTime.ToLocalTime();
				return time.ToString("t");
			}
		}

		public bool Selected
		{
			get { return _selected; }
			set { SetProperty(ref _selected, value); }
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// Main settings menu: it lists five entries while online and none while offline, and
	/// ItemSelectedCommand dispatches on the chosen entry's ItemType.
	/// </summary>
	public class SettingsViewModel
		: BaseOnlineViewModel
	{
		#region Private Members

		private readonly ISecurityService _securityService;
		private readonly IUserDialogs _userDialogs;
		private readonly IPushNotificationService _pushNotificationService;
		private readonly IDeviceRegistrationService _deviceRegistrationService;
		private readonly IMvxNavigationService _navigationService;
		private readonly IMvxLog _log;

		private MvxAsyncCommand<SettingsMenuItem> _itemSelectedCommand;
		#endregion

		#region Constructor

		public SettingsViewModel(
			IUserDialogs userDialogs,
			ISecurityService securityService,
			IPushNotificationService pushNotificationService,
			IDeviceRegistrationService deviceRegistrationService,
			IMvxNavigationService navigationService,
			IMvxLogProvider logProvider)
			: base()
		{
			_userDialogs = userDialogs;
			_securityService = securityService;
			_pushNotificationService = pushNotificationService;
			_deviceRegistrationService = deviceRegistrationService;
			_navigationService = navigationService;
			_log = logProvider.GetLogFor<SettingsViewModel>();
			SettingsMenuItems = new MvxObservableCollection<SettingsMenuItem>();
		}

		#endregion

		#region Public Methods

		public async override Task Initialize()
		{
			await base.Initialize();

			// Offline clears the menu. Online refills it only when it is empty, so a repeated call
			// does not add the five entries twice.
			if (!Online)
			{
				SettingsMenuItems.Clear();
			}
			else if (SettingsMenuItems.Count == 0)
			{
				SettingsMenuItems.AddRange(new SettingsMenuItem[] {
					new SettingsMenuItem { ItemType = SettingsMenuItemType.Email },
					new SettingsMenuItem { ItemType = SettingsMenuItemType.MobileNumbers },
					new SettingsMenuItem { ItemType = SettingsMenuItemType.Alerts },
					new SettingsMenuItem { ItemType = SettingsMenuItemType.Futures},
					new SettingsMenuItem { ItemType = SettingsMenuItemType.Logout }
				});
			}

			InitializationComplete = true;
		}

		public MvxObservableCollection<SettingsMenuItem> SettingsMenuItems { get; private set; }

		public ICommand ItemSelectedCommand
		{
			get
			{
				_itemSelectedCommand = _itemSelectedCommand ?? new MvxAsyncCommand<SettingsMenuItem>(SettingsAction);
				return _itemSelectedCommand;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// An ItemType not listed here does nothing. Logout is not awaited because ConfirmLogout
		/// only opens the dialog and returns.
		/// </summary>
		private async Task SettingsAction(SettingsMenuItem item)
		{
			switch (item.ItemType)
			{
				case SettingsMenuItemType.Email:
					await ShowEmailSettings();
					break;
				case SettingsMenuItemType.MobileNumbers:
					await ShowMobileNumberSettings();
					break;
				case SettingsMenuItemType.Alerts:
					await ShowAlertsSettings();
					break;
				case SettingsMenuItemType.Futures:
					await ShowFuturesAlertsSettings();
					break;
				case SettingsMenuItemType.Logout:
					ConfirmLogout();
					break;
			}
		}

		private Task ShowEmailSettings()
		{
			return _navigationService.Navigate<EmailSettingsViewModel>();
		}
		
		private Task ShowMobileNumberSettings()
		{
			return _navigationService.Navigate<TextNumbersSettingsViewModel>();
		}
		
		private Task ShowAlertsSettings()
		{
			return _navigationService.Navigate<AlertsSettingsViewModel>();
		}

		private Task ShowFuturesAlertsSettings()
		{
			return _navigationService.Navigate<FuturesAlertSettingsViewModel>();
		}
		
		/// <summary>
		/// The callback runs once the user answers, and a refusal does nothing. On confirmation,
		/// registrations are removed first, then the logout presentation hint is applied, then
		/// LogoutAsync runs. A logout exception is logged, not shown.
		/// </summary>
		private void ConfirmLogout()
		{
			_userDialogs.Confirm(new ConfirmConfig
			{
				Title = "Logout?",
				Message = "Are you sure you want to logout?",
				OnAction = async confirm =>
				{
					if (confirm)
					{
						await RemoveRegistrations();
						
						ChangePresentation(new LogoutPresentationHint());

						try
						{
							await _securityService.LogoutAsync();
						}
						catch (Exception ex)
						{
							_log.ErrorException("Error logging out", ex);
						}
					}
				}
			});
		}
		
		/// <summary>
		/// Each removal has its own try block, so a failed push removal still lets the device
		/// registration be deleted. Failures are logged and never thrown to the logout flow.
		/// </summary>
		private async Task RemoveRegistrations()
		{
			try
			{
				await _pushNotificationService.RemoveRegistrationAsync();
			}
			catch (Exception ex)
			{
				_log.ErrorException("Failed to remove push registration from server", ex);
			}

			try
			{
				await _deviceRegistrationService.DeleteRegistrationAsync();
			}
			catch (Exception ex)
			{
				_log.ErrorException("Failed to remove device registration from server", ex);
			}
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	/// <summary>
	/// One row in the mobile number list. Its delete command calls the parent's DeleteNumberCommand
	/// with this row, so the parent removes this exact instance.
	/// </summary>
	public class TextNumberSettingsItem
	{
		#region Private Members

		private readonly TextNumber _textNumber;
		private readonly TextNumbersSettingsViewModel _parent;

		private MvxCommand _deleteCommand;
		#endregion

		#region Constructor

		public TextNumberSettingsItem(TextNumbersSettingsViewModel parent, TextNumber number)
		{
			_parent = parent;
			_textNumber = number;
		}
		#endregion

		#region Public Properties

		public TextNumber TextNumber
		{
			get { return _textNumber; }
		}

		public ICommand DeleteNumberCommand
		{
			get
			{
				_deleteCommand = _deleteCommand ?? new MvxCommand(() =>
				{
					_parent.DeleteNumberCommand.Execute(this);
				});
				return _deleteCommand;
			}
		}
		#endregion

	}
}

namespace ProducerAccessApp.Core.ViewModels.Settings
{
	public class TextNumbersSettingsViewModel : BaseOnlineViewModel
	{
		#region Private Properties

		private readonly ITextNumberSettingsService _textNumberSettingsService;
		private readonly IUserDialogs _userDialogs;
		private readonly IMvxNavigationService _navigationService;
		/// <summary>
		/// The token is kept in a field because MvvmCross drops a messenger subscription once its
		/// token is garbage collected.
		/// </summary>
		private readonly MvxSubscriptionToken _subscriptionToken;

		private MvxAsyncCommand<TextNumberSettingsItem> _deleteCommand;
		private bool _deleted;

		private MvxAsyncCommand _startAddCommand;

		/// <summary>
		/// Defaults to true, so a delete asks for confirmation unless a caller turns this off.
		/// </summary>
		private bool _confirmDelete = true;
		#endregion

		#region Constructors

		public TextNumbersSettingsViewModel(
			ITextNumberSettingsService textNumberSettingsService,
			IUserDialogs userDialogs,
			IMvxMessenger messenger,
			IMvxNavigationService navigationService)
		{
			_textNumberSettingsService = textNumberSettingsService;
			_userDialogs = userDialogs;
			_navigationService = navigationService;

			_subscriptionToken = messenger.Subscribe<TextNumberAddedMessage>(OnTextNumberAdded);

			TextNumbers = new MvxObservableCollection<TextNumberSettingsItem>();
		}

		#endregion

		#region View Model Methods

		/// <summary>
		/// The whole list is built first and then swapped in with Clear and AddRange, so repeated
		/// calls replace the rows instead of adding to them.
		/// </summary>
		public override async Task Initialize()
		{
			if (Online)
			{
				List<TextNumber> textNumberSettings = await _textNumberSettingsService.GetTextNumbersAsync();
				var textNumberItems = new List<TextNumberSettingsItem>();
				foreach (TextNumber textNumber in textNumberSettings)
				{
					textNumberItems.Add(new TextNumberSettingsItem(this, textNumber));
				}

				TextNumbers.Clear();
				TextNumbers.AddRange(textNumberItems);

				InitializationComplete = true;
			}
			else
			{
				// Offline, a toast is shown and the screen closes after half a second.
				_userDialogs.Toast("Settings unavailable offline");
				await Task.Delay(500);
				Close(this);
			}
		}

		#endregion

		#region Public Properties
		
		public MvxObservableCollection<TextNumberSettingsItem> TextNumbers { get; private set; }

		public ICommand DeleteNumberCommand
		{
			get
			{
				_deleteCommand = _deleteCommand ?? new MvxAsyncCommand<TextNumberSettingsItem>(DeleteAction);
				return _deleteCommand;
			}
		}

		public bool Deleted
		{
			get { return _deleted; }
			set { SetProperty(ref _deleted, value); }
		}

		public bool ConfirmDelete
		{
			get { return _confirmDelete; }
			set { SetProperty(ref _confirmDelete, value); }
		}

		public ICommand StartAddNumberCommand
		{
			get
			{
				_startAddCommand = _startAddCommand ?? new MvxAsyncCommand(StartAddAction);
				return _startAddCommand;
			}
		}
		#endregion

		#region Private Methods
		private async Task DeleteAction(TextNumberSettingsItem number)
		{
			// Deleted is reset at the start so that each successful delete raises a fresh change
			// from false to true.
			Deleted = false;
			bool doDelete = true;
			if (ConfirmDelete)
			{
				doDelete = await _userDialogs.ConfirmAsync(
					$"Delete {Core.Util.Format.FormatPhoneNumber(number.TextNumber.Number)}?");
			}

			if (doDelete)
			{
				bool deleteSuccess = false;

				// If the service throws, an alert is shown and the row stays in the list. Only a
				// completed DeleteAsync removes it.
				try
				{
					await _textNumberSettingsService.DeleteAsync(number.TextNumber);
					deleteSuccess = true;
				}
				catch
				{
					await _userDialogs.AlertAsync(
						$"Error: Unable to delete {Core.Util.Format.FormatPhoneNumber(number.TextNumber.Number)}");
				}

				if (deleteSuccess)
				{

					TextNumbers.Remove(number);
					// Clearing a collection that is already empty still raises a reset
					// collection-changed notification for the bound list.
					if (TextNumbers.Count == 0)
						TextNumbers.Clear();

					Deleted = true;
				}
			}
		}
				
		private Task StartAddAction()
		{
			return _navigationService.Navigate<AddTextNumberViewModel>();
		}

		/// <summary>
		/// A row is added only when no existing row has the same Number string. A repeated message
		/// for a number already listed is ignored, and the new TextNumber carries only its Number.
		/// </summary>
		private void OnTextNumberAdded(TextNumberAddedMessage message)
		{
			if (TextNumbers.FirstOrDefault(n => n.TextNumber.Number == message.Number) == null)
			{
				var textNumberModel = new TextNumber { Number = message.Number };
				TextNumbers.Add(new TextNumberSettingsItem(this, textNumberModel));
			}
		}
		#endregion

	}
}
