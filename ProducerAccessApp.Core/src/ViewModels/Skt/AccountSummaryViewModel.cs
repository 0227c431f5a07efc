/*
 * Shows scale-ticket and class summaries for one account, chosen by the AccountParameters passed
 * in navigation. Prepare stores the parameters, and the bundle methods round-trip them as JSON so
 * Initialize still finds the account id after a restore. Initialize starts on year to date and
 * allows today or yesterday only when the account's crop year is the current one. It then loads
 * the producer and account before the first Reload. ShowScaleTicketsCommand hands the account id
 * and current SummaryType on to the scale tickets view.
 */
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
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
  public class AccountSummaryViewModel : BaseOnlineViewModel<AccountParameters>
  {
    /// <summary>
    /// Key under which the serialized parameters are stored in the bundle; saving and reloading
    /// must use the same key.
    /// </summary>
    private static readonly string _accountParameterKey = "accountParameter";
    private readonly IAccountsService _accountsService;
    private readonly IProducersService _producersService;
    private readonly ICropYearsService _cropYearsService;
    private readonly IMvxJsonConverter _jsonSerializer;
    private readonly IMvxNavigationService _navigationService;

    private AccountParameters _accountParameters;
    private MemberAccess.Core.Models.Producer _currentProducer;
    private SummaryType _summaryType;
    private bool _canChangeSummaryType;
    private Account _account;
    private ScaleTicketSummary _scaleTicketSummary;
    private MemberAccess.Core.Models.Class.ClassSummary _classSummary;
    private IMvxAsyncCommand _viewTodayCommand;
    private IMvxAsyncCommand _viewYesterdayCommand;
    private IMvxAsyncCommand _viewYearToDateCommand;
    private IMvxCommand _showScaleTicketsCommand;

    public AccountSummaryViewModel(
      IAccountsService accountsService,
      IProducersService producersService,
      ICropYearsService cropYearsService,
      IMvxJsonConverter jsonSerializer,
      IMvxNavigationService navigationService)
    {
      _accountsService = accountsService;
      _producersService = producersService;
      _cropYearsService = cropYearsService;
      _jsonSerializer = jsonSerializer;
      _navigationService = navigationService;
    }

    public override void Prepare(AccountParameters parameter)
    {
      _accountParameters = parameter;
    }

    protected override void SaveStateToBundle(IMvxBundle bundle)
    {
      base.SaveStateToBundle(bundle);

      // Stored as a JSON string so the parameters survive the view model being saved and rebuilt.
      bundle.Data[_accountParameterKey] = _jsonSerializer.SerializeObject(_accountParameters);
    }

    protected override void ReloadFromBundle(IMvxBundle state)
    {
      base.ReloadFromBundle(state);
      // Reads the key without a check, so the bundle must have been written by SaveStateToBundle.
      var accountParametersString = state.Data[_accountParameterKey];
      _accountParameters = _jsonSerializer.DeserializeObject<AccountParameters>(accountParametersString);
    }

    public override async Task Initialize()
    {
      // Set through the field, so no change notification is raised for this starting value.
      _summaryType = SummaryType.YearToDate;
      int cropYear, ginCode, accountNo, lotNo;

      // Only the crop year is used from the split parts; it decides whether the day-based views
      // are offered.
      Account.SplitAccountId(_accountParameters.AccountId, out cropYear, out ginCode, out accountNo, out lotNo);

      var currentCropYear = await _cropYearsService.GetCurrentCropYearAsync();

      // An account from an earlier crop year stays on year to date, because the today and
      // yesterday commands check this flag.
      CanChangeSummaryType = cropYear == currentCropYear;
      // The producer must be loaded before GetAccountAsync and Reload, which both use its
      // ProducerId.
      _currentProducer = await _producersService.GetCurrentProducerAsync();

      Account = await _accountsService.GetAccountAsync(_currentProducer.ProducerId, _accountParameters.AccountId);

      await Reload();
    }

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

    public Account Account
    {
      get { return _account; }
      private set { SetProperty(ref _account, value); }
    }

    public ScaleTicketSummary ScaleTicketSummary
    {
      get { return _scaleTicketSummary; }
      set { SetProperty(ref _scaleTicketSummary, value); }
    }

    public MemberAccess.Core.Models.Class.ClassSummary ClassSummary
    {
      get { return _classSummary; }
      set { SetProperty(ref _classSummary, value); }
    }

    public ICommand ViewTodayCommand
    {
      get
      {
        _viewTodayCommand = _viewTodayCommand ?? new MvxAsyncCommand(async () =>
        {
          // Does nothing when the account is not in the current crop year.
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

    public ICommand ShowScaleTicketsCommand
    {
      get
      {
        _showScaleTicketsCommand =
          _showScaleTicketsCommand ?? new MvxAsyncCommand(ShowScaleTickets);
        return _showScaleTicketsCommand;
      }
    }

    private Task ShowScaleTickets()
    {
      // Passes the summary type currently shown, so the scale tickets view opens on the same
      // period.
      var parameters = AccountSummaryParameters.FromAccountSummary(Account, SummaryType);
      return _navigationService.Navigate<ScaleTicketsViewModel, AccountSummaryParameters>(parameters);
    }

    private async Task Reload()
    {
      // The two summaries are fetched one after the other for the same SummaryType; the scale
      // ticket summary updates before the class summary request starts.
      ScaleTicketSummary = await _accountsService.GetScaleTicketSummaryAsync(_currentProducer.ProducerId, _accountParameters.AccountId, SummaryType);
      ClassSummary = await _accountsService.GetClassSummaryAsync(_currentProducer.ProducerId, _accountParameters.AccountId, SummaryType);
    }
  }
}
