/*
 * Collects a mobile number for text alerts, checks it as a US number and saves it through the
 * text-number settings service. The add command runs validation first, so Errors is refilled from
 * the validator before anything is sent. Only a valid number is reduced to ten digits, saved, sent
 * to other view models through the messenger, and followed by closing the view.
 * AddNumberCommandStatus reports each run as Running, Success or Fail for the view to bind to.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmValidation;
using ProducerAccessApp.Core.Collections;
using ProducerAccessApp.Core.Extensions;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Services.Settings;
using ProducerAccessApp.Core.ViewModels.Settings.Messages;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MemberAccess.Core.Models.Settings.Alerts;
using System.Text.RegularExpressions;

namespace ProducerAccessApp.Core.ViewModels.Settings
{
  public class AddTextNumberViewModel : BaseOnlineViewModel
  {
    private readonly ITextNumberSettingsService _textNumberSettingsService;
    private readonly IMvxMessenger _messenger;
    private ValidationHelper _validator;

    public AddTextNumberViewModel(
      ITextNumberSettingsService textNumberSettingsService,
      IMvxMessenger messenger)
    {
      _textNumberSettingsService = textNumberSettingsService;
      _messenger = messenger;
      // Created before InitializeValidator, so Validate always has a collection to clear and
      // refill with the current errors.
      Errors = new ObservableDictionary<string, string>();
      InitializeValidator();
    }

    private string _mobileNumber;

    public string MobileNumber
    {
      get { return _mobileNumber; }
      set { SetProperty(ref _mobileNumber, value); }
    }
    
    public ObservableDictionary<string, string> Errors { get; private set; }

    private MvxAsyncCommand _addNumberCommand;

    public ICommand AddNumberCommand
    {
      get
      {
        _addNumberCommand = _addNumberCommand ?? new MvxAsyncCommand(AddNumber);
        return _addNumberCommand;
      }
    }

    private async Task AddNumber()
    {
      // An invalid number leaves the status untouched and only updates Errors.
      if (Validate())
      {
        AddNumberCommandStatus = CommandStatus.Running;

        // Any exception in this block ends with Fail, even one thrown after Success was set; if
        // AddAsync throws, no message is published and the view stays open.
        try
        {
          var formattedNumber = FormatPhoneNumberForText(MobileNumber);
          await _textNumberSettingsService.AddAsync(new TextNumber { Number = formattedNumber });
          AddNumberCommandStatus = CommandStatus.Success;
          _messenger.Publish(new TextNumberAddedMessage(this, formattedNumber));
          Close(this);
        }
        catch
        {
          AddNumberCommandStatus = CommandStatus.Fail;
        }
      }
    }

    private CommandStatus _addNumberCommandStatus;

    public CommandStatus AddNumberCommandStatus
    {
      get { return _addNumberCommandStatus; }
      private set { SetProperty(ref _addNumberCommandStatus, value); }
    }

    private void InitializeValidator()
    {
      _validator = new ValidationHelper();
      
      // Both this rule and the next target MobileNumber, so an empty value fails the required
      // check and the phone check alike.
      _validator.AddRequiredRule(() => MobileNumber, "Phone Number is required");

      _validator.AddRule(nameof(MobileNumber),
          
        () => RuleResult.Assert(IsValidPhoneNumber(MobileNumber), "Please enter a valid US phone number"));          
    }

    private void OnValidationResultChanged(object sender, ValidationResultChangedEventArgs e)
    {
      Errors.Clear();
      Errors.AddRange(_validator.GetResult().AsDictionary());
    }

    private bool Validate()
    {
      var result = _validator.ValidateAll();
      Errors.Clear();
      Errors.AddRange(result.AsDictionary());
      return result.IsValid;
    }
    
    private string RemoveNonDigitCharacters(string number)
    {
      return Regex.Replace(number ?? string.Empty, @"[^0-9]", string.Empty);
    }

    /// <summary>
    /// Counts digits only, ignoring spaces and punctuation: "(555) 123-4567" gives ten digits and
    /// passes, and "1 555 123 4567" gives eleven starting with 1 and passes. "1234567890" starts
    /// with 1, so it needs eleven digits and fails.
    /// </summary>
    private bool IsValidPhoneNumber(string number)
    {
      var onlyDigits = RemoveNonDigitCharacters(number);
      return onlyDigits.StartsWith("1") ? onlyDigits.Length == 11 : onlyDigits.Length == 10;
    }
    
    /// <summary>
    /// Drops a leading 1 so the saved number is ten digits: "1 555 123 4567" becomes "5551234567".
    /// It runs only after IsValidPhoneNumber has passed.
    /// </summary>
    private string FormatPhoneNumberForText(string number)
    {
      var onlyDigits = RemoveNonDigitCharacters(number);
      return onlyDigits.StartsWith("1") ? onlyDigits.Substring(1) : onlyDigits;
    }
  }
}
