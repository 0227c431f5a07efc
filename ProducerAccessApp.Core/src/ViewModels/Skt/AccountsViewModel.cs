/*
 * Lists the current producer's accounts for a selected crop year and opens an account's summary
 * when one is picked. Setting CropYear always runs RefreshCommand, which loads that year's
 * accounts. Because the command lets runs overlap, Refresh and LoadAccountList both compare the
 * year they started with against the current one. This way a slower, older load neither replaces
 * the list nor ends the refreshing state.
 */
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Services;
using System.Windows.Input;
using MemberAccess.Core.Models.Skt;
using ProducerAccessApp.Core.Services.Skt;
using ProducerAccessApp.Core.ViewModels.Skt.Parameters;

namespace ProducerAccessApp.Core.ViewModels.Skt
{
  public class AccountsViewModel : BaseOnlineViewModel
  {
    private readonly IAccountsService _accountService;
    private readonly IProducersService _producersService;
    private readonly ICropYearsService _cropYearsService;
    private readonly IMvxNavigationService _navigationService;

    private MemberAccess.Core.Models.Producer _currentProducer;
    private int _cropYear;
    private MvxAsyncCommand<Account> _accountSelectedCommand;
    private bool _isRefreshing;
    private MvxAsyncCommand _refreshCommand;

    public MvxObservableCollection<int> CropYears { get; } = new MvxObservableCollection<int>();

    public MvxObservableCollection<Account> Accounts { get; } = new MvxObservableCollection<Account>();

    public AccountsViewModel(
      ICropYearsService cropYearsService,
      IAccountsService accountsService,
      IProducersService producersService,
      IMvxNavigationService navigationService)
    {
      _cropYearsService = cropYearsService;
      _accountService = accountsService;
      _producersService = producersService;
      _navigationService = navigationService;
    }

    public override async Task Initialize()
    {
      // Loaded first because setting CropYear below starts a refresh that reads its ProducerId.
      _currentProducer = await _producersService.GetCurrentProducerAsync();
      // Only the first Initialize sets the year and fills the picker; a later call keeps the
      // user's chosen year.
      if (CropYears.Count == 0)
      {
        // Setting the year starts the first account load before the list of crop years is filled.
        CropYear = await _cropYearsService.GetCurrentCropYearAsync();
        CropYears.AddRange(await _cropYearsService.GetCropYearsAsync());
      }
    }

    public int CropYear
    {
      get { return _cropYear; }
      set
      {
        // The refresh runs even when the same year is set again, since the result of SetProperty
        // is not checked.
        SetProperty(ref _cropYear, value);
        RefreshCommand.Execute(null);
      }
    }

    public ICommand AccountSelectedCommand
    {
      get
      {
        _accountSelectedCommand = _accountSelectedCommand ?? new MvxAsyncCommand<Account>(AccountAction);
        return _accountSelectedCommand;
      }
    }

    private Task AccountAction(Account account)
    {
      var parameters = AccountParameters.FromAccount(account);
      return _navigationService.Navigate<AccountSummaryViewModel, AccountParameters>(parameters);
    }

    public bool IsRefreshing
    {
      get { return _isRefreshing; }
      set { SetProperty(ref _isRefreshing, value); }
    }

    public ICommand RefreshCommand
    {
      get
      {
        // The third argument allows concurrent executions, so a new year can start loading while
        // an earlier load is still awaiting.
        _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(Refresh, null, true);
        return _refreshCommand;
      }
    }

    private async Task Refresh()
    {
      IsRefreshing = true;
      var cropYear = _cropYear;
      await LoadAccountList();
      // The refresh of a year picked since then is still running; it ends the refreshing.
      if (cropYear != _cropYear) return;
      IsRefreshing = false;
      InitializationComplete = true;
    }

    private async Task LoadAccountList()
    {
      var cropYear = _cropYear;
      var accounts = await _accountService.GetAccountsAsync(_currentProducer.ProducerId, cropYear);
      // An earlier year's accounts that arrive after another year was picked are dropped.
      if (cropYear != _cropYear) return;

      Accounts.Clear();
      // A null result leaves the list empty instead of keeping the previous year's accounts.
      if (accounts != null)
        Accounts.AddRange(accounts);
    }
  }
}
