/*
 * Lets the user switch three text-alert flags on an alerts profile and save them. Initialize
 * fetches the profile only while online and copies its flags into bindable properties; offline, it
 * closes the view. Save copies the flags back into that same fetched profile object and uploads
 * it. The view closes on success and shows a failure message otherwise.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Services.Settings;
using System.Windows.Input;
using MemberAccess.Core.Models.Settings.Alerts;

namespace ProducerAccessApp.Core.ViewModels.Settings
{
  public class AlertsSettingsViewModel : BaseOnlineViewModel
  {
    private IAlertsProfileService _alertsProfileService;
    /// <summary>
    /// Kept from Initialize so Save updates the fetched profile instead of building a new one; Save
    /// relies on it having been loaded.
    /// </summary>
    private AlertsProfile _alertsProfile;

    public AlertsSettingsViewModel(IAlertsProfileService alertsProfileService)
    {
      _alertsProfileService = alertsProfileService;
    }

    public override async Task Initialize()
    {
      if (Online)
      {
        _alertsProfile = await _alertsProfileService.GetAlertsProfileAsync();
        ReceiveAwpTextAlerts = _alertsProfile.ReceiveAwpTextAlerts;
        ReceiveClassTextAlerts = _alertsProfile.ReceiveClassTextAlerts;
        ReceiveSktTextAlerts = _alertsProfile.ReceiveSktTextAlerts;
        // Clears any message left from an earlier save before the view is marked ready.
        SaveMessage = string.Empty;
        InitializationComplete = true;
      }
      else
      {
        Close(this);
      }
    }

    private bool _receiveClassTextAlerts;

    public bool ReceiveClassTextAlerts
    {
      get { return _receiveClassTextAlerts; }
      set { SetProperty(ref _receiveClassTextAlerts, value); }
    }

    private bool _receiveSktTextAlerts;

    public bool ReceiveSktTextAlerts
    {
      get { return _receiveSktTextAlerts; }
      set { SetProperty(ref _receiveSktTextAlerts, value); }
    }

    private bool _receiveAwpTextAlerts;

    public bool ReceiveAwpTextAlerts
    {
      get { return _receiveAwpTextAlerts; }
      set { SetProperty(ref _receiveAwpTextAlerts, value); }
    }

    private MvxAsyncCommand _saveCommand;

    public ICommand SaveCommand
    {
      get
      {
        _saveCommand = _saveCommand ?? new MvxAsyncCommand(Save);
        return _saveCommand;
      }
    }

    private async Task Save()
    {
      _alertsProfile.ReceiveAwpTextAlerts = ReceiveAwpTextAlerts;
      _alertsProfile.ReceiveClassTextAlerts = ReceiveClassTextAlerts;
      _alertsProfile.ReceiveSktTextAlerts = ReceiveSktTextAlerts;
      var result = await _alertsProfileService.UpdateAlertsProfileAsync(_alertsProfile);

      // Any result other than Completed keeps the view open with the failure message, so the user
      // can retry with the same choices.
      if (result == UploadResult.Completed)
      {
        SaveMessage = "Alerts Profile Updated";
        Close(this);
      }
      else
      {
        SaveMessage = "Alerts Profile Update Failed";
      }
    }

    private string _saveMessage;

    public string SaveMessage
    {
      get { return _saveMessage; }
      set { SetProperty(ref _saveMessage, value); }
    }
  }
}
