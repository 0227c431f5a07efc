/*
 * Lists the scale tickets of one account for a chosen period, starting from the
 * AccountSummaryParameters passed in navigation. The parameters are kept through Prepare and
 * round-tripped as JSON in the bundle, so Initialize can find them after a restore. Initialize
 * loads the producer and account, and allows today and yesterday only when the account's crop year
 * is the current one. It then starts on the passed summary type and loads the tickets. Each view
 * command afterwards changes the type and reloads the list in place.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using ProducerAccessApp.Core.Services;
using System.Windows.Input;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Skt;
using ProducerAccessApp.Core.Services.Skt;
using ProducerAccessApp.Core.ViewModels.Skt.Parameters;

namespace ProducerAccessApp.Core.ViewModels.Skt
{
  public class ScaleTicketsViewModel : BaseOnlineViewModel<AccountSummaryParameters>
  {
    /// <summary>
    /// Bundle key for the serialized parameters; saving and reloading must agree on it.
    /// </summary>
    private static readonly string _summaryParametersKey = "summaryParameters";
    private readonly IAccountsService _accountsService;
    private readonly IProducersService _producersService;
    private readonly ICropYearsService _cropYearsService;
    private readonly IMvxJsonConverter _jsonSerializer;
    private AccountSummaryParameters _summaryParameters;
    /// <summary>
    /// Refers to the same object as _summaryParameters once Initialize has run; Reload reads the
    /// account id from it.
    /// </summary>
    private AccountParameters _accountParameters;

    private SummaryType _summaryType;
    private MemberAccess.Core.Models.Producer _currentProducer;
    private Account _account;
    private bool _canChangeSummaryType;
    private IMvxAsyncCommand _viewTodayCommand;
    private IMvxAsyncCommand _viewYesterdayCommand;
    private IMvxAsyncCommand _viewYearToDateCommand;

    public ScaleTicketsViewModel(
      IAccountsService accountsService,
      IProducersService producersService,
      ICropYearsService cropYearsService,
      IMvxJsonConverter jsonSerializer)
    {
      _accountsService = accountsService;
      _producersService = producersService;
      _cropYearsService = cropYearsService;
      _jsonSerializer = jsonSerializer;
      // Created once here so the view binds to a single collection that Reload clears and refills.
      ScaleTickets = new MvxObservableCollection<ScaleTicket>();
    }

    public override void Prepare(AccountSummaryParameters parameter)
    {
      _summaryParameters = parameter;
    }

    protected override void SaveStateToBundle(IMvxBundle bundle)
    {
      base.SaveStateToBundle(bundle);
      bundle.Data[_summaryParametersKey] = _jsonSerializer.SerializeObject(_summaryParameters);
    }

    protected override void ReloadFromBundle(IMvxBundle state)
    {
      base.ReloadFromBundle(state);

      var summaryParametersString = state.Data[_summaryParametersKey];
      _summaryParameters = _jsonSerializer.DeserializeObject<AccountSummaryParameters>(summaryParametersString);
    }

    public override async Task Initialize()
    {
      _accountParameters = _summaryParameters;
      _currentProducer = await _producersService.GetCurrentProducerAsync();
      // Both this call and Reload need the producer loaded first for its ProducerId.
      Account = await _accountsService.GetAccountAsync(_currentProducer.ProducerId, _accountParameters.AccountId);
      var currentCropYear = await _cropYearsService.GetCurrentCropYearAsync();
      // Unlike the summary view, this reads the crop year from the loaded account instead of
      // splitting it from the id.
      CanChangeSummaryType = Account.CropYear == currentCropYear;

      // Set through the property so the view shows the period chosen on the summary screen.
      SummaryType = _summaryParameters.SummaryType;

      await Reload();
      // Set only once the first list has loaded.
      InitializationComplete = true;
    }

    public Account Account
    {
      get { return _account; }
      private set { SetProperty(ref _account, value); }
    }

    public MvxObservableCollection<ScaleTicket> ScaleTickets { get; private set; }

    public SummaryType SummaryType
    {
      get { return _summaryType; }
      private set { SetProperty(ref _summaryType, value); }
    }

    public bool CanChangeSummaryType
    {
      get { return _canChangeSummaryType; }
      private set { SetProperty(ref _canChangeSummaryType, value); }
    }

    public ICommand ViewTodayCommand
    {
      get
      {
        _viewTodayCommand = _viewTodayCommand ?? new MvxAsyncCommand(async () =>
        {
          // Ignored unless the account is in the current crop year.
          if (CanChangeSummaryType)
          {
            SummaryType = SummaryType.Today;
            await Reload();
          }
        });
        return _viewTodayCommand;
      }
    }

    public ICommand ViewYesterdayCommand
    {
      get
      {
        _viewYesterdayCommand = _viewYesterdayCommand ?? new MvxAsyncCommand(async () =>
        {
          if (CanChangeSummaryType)
          {
            SummaryType = SummaryType.Yesterday;
            await Reload();
          }
        });
        return _viewYesterdayCommand;
      }
    }

    public ICommand ViewYearToDateCommand
    {
      get
      {
        _viewYearToDateCommand = _viewYearToDateCommand ?? new MvxAsyncCommand(async () =>
        {
          SummaryType = SummaryType.YearToDate;
          await Reload();
        });
        return _viewYearToDateCommand;
      }
    }

    private async Task Reload()
    {
      // The old tickets stay visible until the new list arrives and are then replaced; a null
      // result leaves the list empty.
      var scaleTickets = await _accountsService.GetScaleTicketsAsync(_currentProducer.ProducerId, _accountParameters.AccountId, SummaryType);

      ScaleTickets.Clear();
      if (scaleTickets != null)
        ScaleTickets.AddRange(scaleTickets);
    }
  }
}
