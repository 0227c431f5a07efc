/*
 * Returns a producer's module info summaries, read from or stored in a cache store under a
 * per-producer key with a seven-day expiry. The Refit client behind it is built lazily from the
 * secure HttpClient and reused afterwards.
 */
using MemberAccess.Core.Models.ModuleTracking;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi.ModuleTracking;
using ProducerAccessApp.Core.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.ModuleTracking
{
    public class ModuleInfoService : IModuleInfoService
    {
        private readonly ISecurityService _securityService;
        private readonly ICacheStore _cacheStore;

        /// <summary>
        /// Null until GetModuleInfoApi first runs, then kept for later calls.
        /// </summary>
        private IModuleInfoApi _moduleInfoApi;

        private const string _moduleInfoCacheKeyFormat = "com.cyleria.MemberAccessApp.ModuleInfoService.ModuleInfo_{0}";
        
        private const int _moduleInfoCacheMaxDays = 7;

        public ModuleInfoService(ISecurityService securityService, ICacheStore cacheStore)
        {
            _securityService = securityService;
            _cacheStore = cacheStore;
        }

        /// <summary>
        /// Gets module info summaries for all the producer's accounts
        /// </summary>
        /// <param name="producerId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ModuleInfoSummary>> GetModuleInfoSummariesAsync(string producerId)
        {
            string key = String.Format(_moduleInfoCacheKeyFormat, producerId);

            // The lambda defers the server call, so whether it runs is left to the cache store.
            // Its result is what gets stored under the key.
            var summaries = (await _cacheStore.FetchOrGetObjectAsync(key, () => GetModuleInfoApi().GetModuleInfoSummaries(producerId),
                expiresAt: DateTimeOffset.Now.AddDays(_moduleInfoCacheMaxDays))); // No need to configure await, since this is in a ViewModel's task (UI)

            // A null result is replaced with an empty list, so the caller gets an enumerable
            // rather than null.
            if (summaries == null)
            {
                summaries = new List<ModuleInfoSummary>();
            }

            return summaries;
        }

        private IModuleInfoApi GetModuleInfoApi()
        {
            if (_moduleInfoApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                // Created once from the secure client. A throw here leaves the field null, so the
                // next call tries again.
                _moduleInfoApi = Refit.RestService.For<IModuleInfoApi>(httpClient);
            }

            return _moduleInfoApi;
        }
    }
}
