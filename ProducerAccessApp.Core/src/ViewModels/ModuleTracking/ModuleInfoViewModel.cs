/*
 * Shows the current producer's module info summaries. Initialize looks up the producer and loads
 * the summaries once, and RefreshCommand reloads them through the same Refresh method, which does
 * nothing when there is no current producer.
 */
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.ModuleTracking;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.ModuleTracking;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ProducerAccessApp.Core.ViewModels.ModuleTracking
{
   
    public class ModuleInfoViewModel : BaseOnlineViewModel
    {
        private readonly IModuleInfoService _moduleInfoService;
        private readonly IProducersService _producersService;
        /// <summary>
        /// Set only in Initialize; until then, and when no producer is found, Refresh skips the
        /// fetch.
        /// </summary>
        private Producer _currentProducer;
        private bool _isRefreshing;
        private MvxAsyncCommand _refreshCommand;

        public ModuleInfoViewModel(IProducersService producersService, IModuleInfoService moduleInfoService)
        {
            _producersService = producersService;
            _moduleInfoService = moduleInfoService;
            // Created once so views bound to it keep the same instance; Refresh only clears and
            // refills it.
            ModuleInfoSummaries = new MvxObservableCollection<ModuleInfoSummary>();

        }

        public override async Task Initialize()
        {
            _currentProducer = await _producersService.GetCurrentProducerAsync();
            // Without a producer the list stays empty, but initialization is still marked
            // complete.
            if (_currentProducer != null)
            {
                await Refresh();
            }
            InitializationComplete = true;
        }

        public MvxObservableCollection<ModuleInfoSummary> ModuleInfoSummaries { get; private set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                // Created on first access and then reused.
                _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(Refresh);
                return _refreshCommand;
            }
        }
        /// <summary>
        /// IsRefreshing brackets the fetch and is reset in finally, so an exception from the
        /// service still turns the indicator off while it propagates to the command.
        /// </summary>
        private async Task Refresh()
        {
            IsRefreshing = true;
            try
            {
                if (_currentProducer != null)
                {
                    var moduleInfoSummaries = await _moduleInfoService.GetModuleInfoSummariesAsync(_currentProducer.ProducerId);
                    // Cleared once the fetch returns, so a refresh replaces the summaries rather than
                    // appending to them and a failed fetch keeps them; a null result leaves the list empty.
                    ModuleInfoSummaries.Clear();
                    if (moduleInfoSummaries != null)
                    {
                        ModuleInfoSummaries.AddRange(moduleInfoSummaries);
                    }
                }
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }
}
