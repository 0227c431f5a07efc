using MemberAccess.Core.Models.Class;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Skt;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Skt
{
    /// <summary>
    /// Reads the account data for the accounts, scale tickets and summary screens, caching each
    /// result for seven days.
    /// </summary>
    public class AccountsService : IAccountsService
    {
        private ICacheStore _cacheStore;
        private IRestApiConfig _restConfig;
        private IAccountsApi _accountsApi;
        private ISecurityService _securityService;

        /// <summary>
        /// Crop year comes first, then producer, with no separator between them.
        /// </summary>
        private const string _accountsCacheKeyFormat = "com.cyleria.MemberAccessApp.AccountsService.Accounts_{0}{1}";
        private const int _accountsCacheMaxDays = 7;

        /// <summary>
        /// Producer, account and summary type each get their own entry, so year-to-date and other
        /// summaries never overwrite each other.
        /// </summary>
        private const string _scaleTicketSummaryKeyFormat = "com.cyleria.MemberAccessApp.AccountsService.ScaleTicketSummary_{0}{1}_{2}";

        private const string _scaleTicketsKeyFormat = "com.cyleria.MemberAccessApp.AccountsService.ScaleTickets_{0}{1}_{2}";

        private const string _classSummaryKeyFormat = "com.cyleria.MemberAccessApp.AccountsService.ClassSummary_{0}{1}_{2}";

        public AccountsService(ICacheStore cacheStore, IRestApiConfig restConfig, ISecurityService securityService)
        {
            _cacheStore = cacheStore;
            _restConfig = restConfig;
            _securityService = securityService;
        }

        /// <summary>
        /// Gets the list of SKT accounts
        /// </summary>
        /// <returns>Task<IEnumerable<Account>></returns>
        public async Task<IEnumerable<Account>> GetAccountsAsync(string producerId, int cropYear)
        {
            // Each producer and crop year has its own cached list.
            String key = GetAccountsCacheKey(producerId, cropYear);

            // NOTE: The producer + crop year are passed as params.
            // A lambda will be used that executes a Producer call to gather all the Accounts
            var accounts = await _cacheStore.FetchOrGetObjectAsync(
                key,
                () => GetAccountsApi().GetAccounts(producerId, cropYear),
                expiresAt: DateTimeOffset.Now.AddDays(_accountsCacheMaxDays)); // No need to configure await, since this is in a ViewModel's task (UI)

            // A missing result becomes an empty list so callers can enumerate without a null
            // check.
            if (accounts == null)
            {
                accounts = new List<Account>();
            }

            return accounts;
        }

        /// <summary>
        /// Gets the Account for the given Acct ID
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="accountId"></param>
        /// <returns>Account</returns>
        public async Task<Account> GetAccountAsync(string producerId, long accountId)
        {
            int cropYear, ginCode, accountNo, lotNo;
            // The crop year is taken from the account ID itself, so the right yearly list is found
            // without a separate parameter.
            Account.SplitAccountId(accountId, out cropYear, out ginCode, out accountNo, out lotNo);

            string key = GetAccountsCacheKey(producerId, cropYear);

            var accounts = (await _cacheStore.GetObjectAsync<IEnumerable<Account>>(key)).Data;
            // An empty cached list is treated like a missing one and triggers a fetch.
            if (accounts == null || accounts.Count() == 0)
            {
                accounts = await GetAccountsAsync(producerId, cropYear);
            }

            // Returns null when the account is not in that producer's list for the crop year.
            return accounts.FirstOrDefault(a => a.AccountId == accountId);
        }

        private String GetAccountsCacheKey(string producerId, int cropYear)
        {
            // Argument order is crop year then producer ID, matching the key format.
            return string.Format(_accountsCacheKeyFormat, cropYear, producerId);
        }

        /// <summary>
        /// Gets the scale ticket summary
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="accountId"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public async Task<ScaleTicketSummary> GetScaleTicketSummaryAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate)
        {
            string key = String.Format(_scaleTicketSummaryKeyFormat, producerId, accountId, summaryType);


            // NOTE: The producerId + accountId are passed as params.
            // A lambda will be used that executes a Producer call to gather all the scale ticket summaries

            // Pass the key, method to search
            var ticketSummary = await _cacheStore.FetchOrGetObjectAsync(
                key,
                () => GetAccountsApi().GetScaleTicketSummary(producerId, accountId, summaryType),
                expiresAt: DateTimeOffset.Now.AddDays(_accountsCacheMaxDays)); // No need to configure await, since this is in a ViewModel's task (UI)

            // May be null if neither the server nor the cache has a value; callers must check.
            return ticketSummary;
        }

        /// <summary>
        /// Gets ScaleTickets for the given Account
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="accountId"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ScaleTicket>> GetScaleTicketsAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate)
        {
            string key = String.Format(_scaleTicketsKeyFormat, producerId, accountId, summaryType);

            // NOTE: The producerId + accountId are passed as params.
            // A lambda will be used that executes a Producer call to gather all the scale tickets

            // Pass the key, method to search
            var tickets = await _cacheStore.FetchOrGetObjectAsync(
                key,
                () => GetAccountsApi().GetScaleTickets(producerId, accountId, summaryType),
                expiresAt: DateTimeOffset.Now.AddDays(_accountsCacheMaxDays)); // No need to configure await, since this is in a ViewModel's task (UI)

            // Unlike the account list, a missing result is passed on as null, not replaced by an
            // empty list.
            return tickets;
        }

        /// <summary>
        /// Gets the class summary
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="accountId"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public async Task<ClassSummary> GetClassSummaryAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate)
        {
            string key = String.Format(_classSummaryKeyFormat, producerId, accountId, summaryType);

            // Pass the key, method to search
            var classSummary = await _cacheStore.FetchOrGetObjectAsync(
                key,
                () => GetAccountsApi().GetClassSummary(producerId, accountId, summaryType),
                expiresAt: DateTimeOffset.Now.AddDays(_accountsCacheMaxDays)); // No need to configure await, since this is in a ViewModel's task (UI)

            // May be null when nothing was fetched or cached.
            return classSummary;
        }

        private IAccountsApi GetAccountsApi()
        {
            if (_accountsApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                // A failed client build reaches the caller and leaves the field unset, so the
                // next call retries.
                _accountsApi = Refit.RestService.For<IAccountsApi>(httpClient);
            }

            return _accountsApi;
        }
    }
}
