/*
 * Shows statement summaries for the current producer and a selected crop year. Initialize loads
 * the producer, then on its first run sets the current crop year and fills the year list. Setting
 * CropYear runs RefreshCommand, which fetches that year's statements into Statements. Refresh
 * remembers the year it started with and discards its result if the year changed meanwhile, so
 * only the latest choice fills the list.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.Invoicing;
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Invoicing;

namespace ProducerAccessApp.Core.ViewModels.Invoicing
{
    /// <summary>
    /// Lists the current producer's statements for a chosen crop year, as AccountsViewModel does
    /// for accounts.
    /// </summary>
    public class StatementsViewModel : BaseOnlineViewModel
    {
        readonly IStatementsService _statementsService;
        readonly IProducersService _producersService;
        readonly ICropYearsService _cropYearsService;

        Producer _currentProducer;
        int _cropYear;
        bool _isRefreshing;
        MvxAsyncCommand _refreshCommand;

        public MvxObservableCollection<int> CropYears { get; } = new MvxObservableCollection<int>();

        public MvxObservableCollection<StatementSummary> Statements { get; } = new MvxObservableCollection<StatementSummary>();

        public StatementsViewModel(ICropYearsService cropYearsService, IStatementsService statementsService, IProducersService producersService)
        {
            _cropYearsService = cropYearsService;
            _statementsService = statementsService;
            _producersService = producersService;
        }

        public override async Task Initialize()
        {
            _currentProducer = await _producersService.GetCurrentProducerAsync();
            // Only the first Initialize fills the years; a later one keeps the chosen year and
            // list and reloads only the producer.
            if (CropYears.Count == 0)
            {
                // Setting the year starts the first statement load at once, since the setter runs
                // RefreshCommand. _currentProducer is already set above, which Refresh needs.
                CropYear = await _cropYearsService.GetCurrentCropYearAsync();
                CropYears.AddRange(await _cropYearsService.GetCropYearsAsync());
            }
        }

        public int CropYear
        {
            get { return _cropYear; }
            set
            {
                SetProperty(ref _cropYear, value);
                // Runs even when the value is unchanged, so re-picking the same year reloads it.
                RefreshCommand.Execute(null);
            }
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
                // The third argument allows concurrent runs, so picking a new year mid-load starts
                // another load instead of being ignored; the year check in Refresh keeps only the
                // latest.
                _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(Refresh, null, true);
                return _refreshCommand;
            }
        }

        private async Task Refresh()
        {
            IsRefreshing = true;
            // Copied before the await so the check can tell whether CropYear moved during the
            // fetch. For example, start year A and pick B mid-fetch: A's result is discarded.
            var cropYear = _cropYear;
            var statements = await _statementsService.GetStatementsAsync(_currentProducer.ProducerId, cropYear);
            // A year picked since then has its own refresh running: it shows its statements and ends the refreshing.
            if (cropYear != _cropYear) return;
            // A null result shows an empty list rather than keeping the previous year's
            // statements.
            Statements.Clear();
            if (statements != null)
                Statements.AddRange(statements);
            IsRefreshing = false;
            InitializationComplete = true;
        }
    }
}
