/*
 * Exercises account and scale-ticket id packing, the view models over accounts, statements,
 * call-ins, modules and payments, and the background call-in upload queue. Hand-written fakes
 * implement the service interfaces. Services hands out pending tasks keyed by crop year, so a test
 * decides when each load completes. Lists fails every call while Down is set, and Uploads refuses
 * the call-in whose module count equals Failing. The view models receive these fakes through their
 * constructors. The queue is given only a cache and a messenger, so its call-in service comes from
 * the Mvx container, which is reset before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.Class;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Invoicing;
using MemberAccess.Core.Models.ModuleTracking;
using MemberAccess.Core.Models.Skt;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Json;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.Invoicing;
using ProducerAccessApp.Core.Services.ModuleTracking;
using ProducerAccessApp.Core.Services.Skt;
using ProducerAccessApp.Core.ViewModels.Invoicing;
using ProducerAccessApp.Core.ViewModels.ModuleTracking;
using ProducerAccessApp.Core.ViewModels.Skt;
using ProducerAccessApp.Core.ViewModels.Skt.Parameters;
using Stubs.Device;
using Xunit;

namespace ProducerAccessApp.Tests.Core
{
    public class AccountAndUploadRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty Mvx
        /// container and a singleton registered by one test does not carry into the next.
        /// </summary>
        public AccountAndUploadRuleTests()
        {
            MvxSimpleIoCContainer.Initialize();
        }

        [Fact]
        public void AccountAndTicketIds_PackTheirFields_AndSplitBack()
        {
            // AccountId is year × 10^11 + gin × 10^6 + account × 100 + lot, so 2023, 12, 345, 6
            // gives 202300012034506. Gin takes five digits, account four and lot two, and these
            // values are the largest that fit.
            var account = new Account { CropYear = 2023, GinCode = 99999, AccountNo = 9999, LotNo = 99 };
            Assert.Equal(202399999999999, account.AccountId);
            Assert.Equal(202300012034506, new BaseAccount { CropYear = 2023, GinCode = 12, AccountNo = 345, LotNo = 6 }.AccountId);
            // Splitting reverses the packing, and the static splitter is called on both Account
            // and BaseAccount to check that each yields the same fields.
            Account.SplitAccountId(account.AccountId, out var y, out var g, out var a, out var l);
            Assert.Equal((2023, 99999, 9999, 99), (y, g, a, l));
            BaseAccount.SplitAccountId(202300012034506, out y, out g, out a, out l);
            Assert.Equal((2023, 12, 345, 6), (y, g, a, l));

            // ScaleTicketId is ticket number × 10^9 + year × 10^5 + gin × 10, plus 1 when
            // reversed, so 987654, 2023, 9999, true gives 987654202399991.
            var ticket = new ScaleTicket { ScaleTicketNo = 987654, CropYear = 2023, GinCode = 9999, IsReversed = true };
            Assert.Equal(987654202399991, ticket.ScaleTicketId);
            ScaleTicket.SplitScaleTicketId(ticket.ScaleTicketId, out y, out g, out var no, out var reversed);
            Assert.Equal((2023, 9999, 987654, true), (y, g, no, reversed));
            // 1234202300120 splits into ticket 1234, year 2023, gin 12 and a last digit of 0,
            // which means not reversed.
            ScaleTicket.SplitScaleTicketId(1234202300120, out y, out g, out no, out reversed);
            Assert.Equal((2023, 12, 1234, false), (y, g, no, reversed));
        }

        /// <summary>
        /// Each list call for a crop year stores a fresh TaskCompletionSource under that year and
        /// returns its pending task, and a second call for the same year replaces the entry. The
        /// current crop year is 2024 and the year list is 2024, 2023, 2022.
        /// </summary>
        private class Services : IAccountsService, ICropYearsService, IProducersService, IStatementsService
        {
            public Dictionary<int, TaskCompletionSource<IEnumerable<StatementSummary>>> Statements = new();
            public Task<IEnumerable<StatementSummary>> GetStatementsAsync(string producerId, int cropYear) => (Statements[cropYear] = new TaskCompletionSource<IEnumerable<StatementSummary>>()).Task;
            public Account Account;
            public Dictionary<int, TaskCompletionSource<IEnumerable<Account>>> Loads = new();
            public Task<IEnumerable<Account>> GetAccountsAsync(string producerId, int cropYear) => (Loads[cropYear] = new TaskCompletionSource<IEnumerable<Account>>()).Task;
            public Task<Account> GetAccountAsync(string producerId, long accountId) => Task.FromResult(Account);
            public Task<ScaleTicketSummary> GetScaleTicketSummaryAsync(string producerId, long accountId, SummaryType summaryType) => Task.FromResult<ScaleTicketSummary>(null);
            public Task<IEnumerable<ScaleTicket>> GetScaleTicketsAsync(string producerId, long accountId, SummaryType summaryType) => Task.FromResult<IEnumerable<ScaleTicket>>(null);
            public Task<ClassSummary> GetClassSummaryAsync(string producerId, long accountId, SummaryType summaryType) => Task.FromResult<ClassSummary>(null);
            public Task<int> GetCurrentCropYearAsync() => Task.FromResult(2024);
            public Task<IEnumerable<int>> GetCropYearsAsync() => Task.FromResult<IEnumerable<int>>(new[] { 2024, 2023, 2022 });
            public Task<IEnumerable<Producer>> GetProducersAsync(bool preferOffline) => null;
            public Task<Producer> GetCurrentProducerAsync() => Task.FromResult(new Producer { ProducerId = "1" });
            public Task SetCurrentProducerAsync(Producer producer) => Task.CompletedTask;
        }

        /// <summary>
        /// 2024 is the fake's current crop year, so only that account may switch to today's
        /// figures, and an older year stays on year to date.
        /// </summary>
        [Theory]
        [InlineData(2024, true)]
        [InlineData(2023, false)]
        public async Task SummaryAndTickets_ChangePeriodOnlyForTheCurrentCropYear(int cropYear, bool canChange)
        {
            var s = new Services { Account = new Account { CropYear = cropYear, GinCode = 12, AccountNo = 345, LotNo = 1 } };
            var summary = new AccountSummaryViewModel(s, s, s, new MvxJsonConverter(), null);
            summary.Prepare(AccountParameters.FromAccount(s.Account));
            var tickets = new ScaleTicketsViewModel(s, s, s, new MvxJsonConverter());
            tickets.Prepare(AccountSummaryParameters.FromAccountSummary(s.Account, SummaryType.YearToDate));

            // dynamic lets one loop drive both view models through members of the same names
            // without needing a shared type.
            foreach (dynamic vm in new object[] { summary, tickets })
            {
                await vm.Initialize();
                await ((IMvxAsyncCommand)vm.ViewTodayCommand).ExecuteAsync();
                Assert.Equal(canChange, (bool)vm.CanChangeSummaryType);
                Assert.Equal(canChange ? SummaryType.Today : SummaryType.YearToDate, (SummaryType)vm.SummaryType);
            }
        }

        [Fact]
        public async Task AccountsAndStatements_OfAYearPickedEarlier_ArrivingLate_AreDropped()
        {
            var s = new Services();
            var vm = new AccountsViewModel(s, s, s, null);
            // Initialize starts the 2024 load and leaves it pending; the later Loads[2024] would
            // throw KeyNotFoundException otherwise. Setting CropYear to 2023 and then to 2022
            // starts two more loads.
            await vm.Initialize();
            vm.CropYear = 2023;
            s.Loads[2023].SetResult(new[] { new Account { CropYear = 2023 } });
            vm.CropYear = 2022;

            // The 2024 load arrives after 2023 was shown and 2022 was picked. It must not replace
            // the 2023 list, and IsRefreshing stays true because the 2022 load is still pending.
            s.Loads[2024].SetResult(new[] { new Account { CropYear = 2024 } });
            Assert.Equal(2023, vm.Accounts.Single().CropYear);
            Assert.True(vm.IsRefreshing);
            // Only the load for the year now selected updates the list and clears IsRefreshing.
            s.Loads[2022].SetResult(new[] { new Account { CropYear = 2022 } });
            Assert.Equal(2022, vm.Accounts.Single().CropYear);
            Assert.False(vm.IsRefreshing);

            var statements = new StatementsViewModel(s, s, s);
            await statements.Initialize();
            statements.CropYear = 2023;
            s.Statements[2023].SetResult(new[] { new StatementSummary { CropYear = 2023 } });
            // The initial 2024 statements arrive after the 2023 ones and are dropped the same way.
            s.Statements[2024].SetResult(new[] { new StatementSummary { CropYear = 2024 } });
            Assert.Equal(2023, statements.Statements.Single().CropYear);
        }

        private class Lists : ICallInService, IModuleInfoService, IPaymentsService
        {
            public bool Down;
            /// <summary>
            /// While Down is set every list call faults with HttpRequestException; otherwise each
            /// returns a one-item list.
            /// </summary>
            Task<T> Answer<T>(T value) => Down ? Task.FromException<T>(new HttpRequestException("down")) : Task.FromResult(value);
            public Task<IEnumerable<CallInAccount>> GetCallInAccountsAsync(string producerId) => Answer<IEnumerable<CallInAccount>>(new[] { new CallInAccount() });
            public Task<CallInAccount> GetCallInAccountAsync(string producerId, string accountId) => null;
            public Task<GinCallInOptions> GetGinCallInOptions(int ginCode) => null;
            public Task<UploadResult> AddCallIn(string producerId, CallIn callin) => null;
            public Task<bool> TryUploadCallIn(string producerId, CallIn callIn) => null;
            public Task<IEnumerable<ModuleInfoSummary>> GetModuleInfoSummariesAsync(string producerId) => Answer<IEnumerable<ModuleInfoSummary>>(new[] { new ModuleInfoSummary() });
            public Task<List<PaymentInfo>> GetPaymentsAsync(string producerId, DateTime? startDate = null, DateTime? endDate = null, int? checkType = null) => Answer(new List<PaymentInfo> { new PaymentInfo() });
        }

        [Fact]
        public async Task Refreshes_ThatFail_StopRefreshing_AndKeepTheList()
        {
            var s = new Services();
            var lists = new Lists();
            var callIns = new CallInAccountsViewModel(s, lists, new MvxMessengerHub(), null);
            var modules = new ModuleInfoViewModel(s, lists);
            var payments = new PaymentsViewModel(s, lists);
            // Each view model is paired with its list as a non-generic ICollection, so one loop
            // can read Count whatever the item type.
            foreach (var (vm, list) in new (dynamic, System.Collections.ICollection)[] { (callIns, callIns.CallInAccounts), (modules, modules.ModuleInfoSummaries), (payments, payments.Payments) })
            {
                lists.Down = false;
                await vm.Initialize();
                lists.Down = true;
                // The refresh rethrows the network error, yet it must still clear IsRefreshing and
                // keep the one item loaded by Initialize.
                await Assert.ThrowsAsync<HttpRequestException>(() => ((IMvxAsyncCommand)vm.RefreshCommand).ExecuteAsync());
                Assert.False((bool)vm.IsRefreshing);
                Assert.Equal(1, list.Count);
            }
        }

        private class Uploads : ICallInService
        {
            public List<int> Sent { get; } = new List<int>();
            public int Failing = 2;
            public Task<IEnumerable<CallInAccount>> GetCallInAccountsAsync(string producerId) => null;
            public Task<CallInAccount> GetCallInAccountAsync(string producerId, string accountId) => null;
            public Task<GinCallInOptions> GetGinCallInOptions(int ginCode) => null;
            public Task<UploadResult> AddCallIn(string producerId, CallIn callin) => null;
            /// <summary>
            /// Refuses the call-in whose ModuleCount equals Failing and records each accepted one
            /// in Sent, in the order tried.
            /// </summary>
            public Task<bool> TryUploadCallIn(string producerId, CallIn callIn)
            {
                if (callIn.ModuleCount != Failing) Sent.Add(callIn.ModuleCount);
                return Task.FromResult(callIn.ModuleCount != Failing);
            }
        }

        [Fact]
        public async Task UploadQueue_KeepsWhatFailed_UntilItGoesUp()
        {
            // A new temp folder as the data directory means the CacheStore created below starts
            // with nothing stored.
            DeviceState.DataDirectory = Path.Combine(Path.GetTempPath(), "pa-queue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DeviceState.DataDirectory);
            var uploads = new Uploads();
            // This registration is the call-in service the queue uploads through.
            Mvx.RegisterSingleton<ICallInService>(uploads);
            var queue = new BackgroundUploadQueueService(new CacheStore(), new MvxMessengerHub());
            foreach (var n in new[] { 1, 2, 3 })
                await queue.AddItemAsync(new StoredProducerCallIn { ProducerId = "1", CallIn = new CallIn { ModuleCount = n } });

            // On the first pass 1 and 3 go up and 2 is refused, so the pass reports false; a
            // refused item does not stop the ones after it.
            Assert.False(await queue.TryUploadItemsAsync());
            Assert.Equal(new[] { 1, 3 }, uploads.Sent);
            uploads.Failing = 0;
            // With nothing refused, the second pass sends only 2, so 1 and 3 were removed once
            // uploaded. The third pass finds an empty queue and still reports true.
            Assert.True(await queue.TryUploadItemsAsync());
            Assert.True(await queue.TryUploadItemsAsync());
            Assert.Equal(new[] { 1, 3, 2 }, uploads.Sent);
        }
    }
}
