/*
 * Reads call-in accounts and per-gin call-in options through a cache store, and sends new call-ins
 * to the server, queuing them for background upload when sending fails. Account lists are cached
 * per producer and gin options per gin code, each for seven days. Loading the account list also
 * starts a fire-and-forget pass that warms the gin-options cache for each distinct gin among those
 * accounts. Looking up a single account reads only the cached list and goes to the server on a
 * miss. All server calls share one lazily built Refit client.
 */
using MemberAccess.Core.Models.ModuleTracking;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.RestApi.ModuleTracking;
using ProducerAccessApp.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.ModuleTracking
{
    public class CallInService : ICallInService
    {
        private readonly ICacheStore _cacheStore;
        private readonly IRestApiConfig _restConfig;
        private readonly ISecurityService _securityService;
        private readonly IBackgroundUploadQueueService _backgroundUploadQueueService;

        /// <summary>
        /// Built on first use by GetCallInApi and reused by every later server call.
        /// </summary>
        private ICallInApi _callInApi;

        private const int _cacheMaxDays = 7;

        /// <summary>
        /// Formatted with the producer id, so each producer has its own cached account list, which
        /// both account methods read.
        /// </summary>
        private const string _accountsCacheKeyFormat = "com.cyleria.MemberAccessApp.CallInService.Accounts_{0}";

        /// <summary>
        /// Formatted with the gin code and shared by GetGinCallInOptions and the pre-caching pass,
        /// so warmed entries are the ones later reads find.
        /// </summary>
        private const string _ginCallInOptionsCacheKeyFormat = "com.cyleria.MemberAccesApp.CallInService.GinCallInOptions_{0}";

        

        public CallInService(ICacheStore cacheStore, IRestApiConfig restConfig, ISecurityService securityService, IBackgroundUploadQueueService backgroundUploadQueueService)
        {
            _cacheStore = cacheStore;
            _restConfig = restConfig;
            _securityService = securityService;
            _backgroundUploadQueueService = backgroundUploadQueueService;
        }

        public async Task<IEnumerable<CallInAccount>> GetCallInAccountsAsync(string producerId)
        {
            string key = String.Format(_accountsCacheKeyFormat, producerId);

            var callInAccounts = (await _cacheStore.FetchOrGetObjectAsync(key, () => GetCallInApi().GetCallInAccounts(producerId),
                expiresAt: DateTimeOffset.Now.AddDays(_cacheMaxDays)).ConfigureAwait(false));

            // A null from the cache store becomes an empty list, so both the caller and the
            // pre-cache pass can enumerate it.
            if (callInAccounts == null)
            {
                callInAccounts = new List<CallInAccount>();
            }

            // Not awaited, so the accounts are returned while gin options load in the background.
            // Errors raised there are swallowed.
            PreCacheCallInOptions(callInAccounts);

            return callInAccounts;
        }

        public async Task<CallInAccount> GetCallInAccountAsync(string producerId, string accountId)
        {
            string key = String.Format(_accountsCacheKeyFormat, producerId);

            CallInAccount account = null;

            // Only the cache is read here. Nothing is fetched or stored when the key is missing.
            var cachedCallInAccounts = (await _cacheStore.GetObjectAsync<IEnumerable<CallInAccount>>(key).ConfigureAwait(false)).Data;

            if(cachedCallInAccounts != null)
            {
                account = cachedCallInAccounts.FirstOrDefault(a => a.AccountId == accountId);
            }

            if(account == null)
            {
                // Reached when the list is not cached or does not contain the account. The server
                // result is returned but not added to the cached list.
                account = await GetCallInApi().GetCallInAccount(producerId, accountId).ConfigureAwait(false);
            }

            return account;

        }

        public async Task<GinCallInOptions> GetGinCallInOptions(int ginCode)
        {
            string key = String.Format(_ginCallInOptionsCacheKeyFormat, ginCode);

            // Returns the Data of the cache result, which is either the cached options or options
            // fetched and stored with a seven-day expiry. That Data may be null.
            var ginCallInOptions = (await _cacheStore.GetOrFetchObjectAsync(key, () => GetCallInApi().GetGinCallInOptions(ginCode),
                expiresAt: DateTimeOffset.Now.AddDays(_cacheMaxDays)).ConfigureAwait(false)).Data;

            return ginCallInOptions;
        }

        /// <summary>
        /// Tries to upload the call in to the server, else stores it in the queue for later.
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="callIn"></param>
        public async Task<UploadResult> AddCallIn(string producerId, CallIn callIn)
        {
            // A failed upload is not an error to the caller. The call-in is wrapped with its
            // producer id and queued, and the returned UploadResult tells which path was taken.
            if(!await TryUploadCallIn(producerId, callIn))
            {
                var storedCallIn = new StoredProducerCallIn { ProducerId = producerId, CallIn = callIn };
                await _backgroundUploadQueueService.AddItemAsync(storedCallIn).ConfigureAwait(false);
                return UploadResult.AddedToOfflineQueue;
            }
            return UploadResult.Completed;
        }

        /// <summary>
        /// Tries to upload a call in to the server, returns true if successful.
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="callIn"></param>
        /// <returns></returns>
        public async Task<bool> TryUploadCallIn(string producerId, CallIn callIn)
        {
            // Any exception, including one from building the client, is caught and reported as
            // false.
            try
            {
                await GetCallInApi().AddCallIn(producerId, callIn).ConfigureAwait(false);

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        

        private ICallInApi GetCallInApi()
        {
            if (_callInApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                _callInApi = Refit.RestService.For<ICallInApi>(httpClient);
            }

            return _callInApi;
        }

        /// <summary>
        /// Precaches call in options for all gins with call in accounts, ignoring any exceptions
        /// </summary>
        /// <param name="accounts"></param>
        private async void PreCacheCallInOptions(IEnumerable<CallInAccount> accounts)
        {
            try
            {
                await Task.Run(async () =>
                {
                    // Projecting to an anonymous type that holds only GinCode lets Distinct
                    // compare by value. For example, accounts with gin codes 5, 5 and 7 lead to
                    // two option fetches, not three.
                    var gins = accounts.Select(account => new { account.GinCode }).Distinct();
                    foreach(var gin in gins)
                    {
                        // Gins are awaited one at a time, so they are fetched in sequence. The
                        // first exception ends the loop and is swallowed by the outer catch.
                        await GetGinCallInOptions(gin.GinCode).ConfigureAwait(false);
                    }
                }).ConfigureAwait(false);
            }
            catch { }
        }
    }
}
