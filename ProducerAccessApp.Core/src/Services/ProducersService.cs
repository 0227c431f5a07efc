using MemberAccess.Core.Models;
using Refit;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{
    /// <summary>
    /// Wraps the producer list and the current producer choice, both kept in the cache store so
    /// they survive restarts and offline use.
    /// </summary>
    public class ProducersService : IProducersService
    {
        private IRestApiConfig _restConfig;
        private ISecurityService _securityService;
        private ICacheStore _cacheStore;

        private const string _producerCacheKey = "com.cyleria.MemberAccessApp.ProducerService.Producers";
        private const int _producerCacheDays = 7;

        private const string _currentProducerCacheKey = "com.cyleria.MemberAccessApp.ProducerService.CurrentProducer";

        public ProducersService(IRestApiConfig restConfig, ISecurityService securityService, ICacheStore cacheStore)
        {
            _restConfig = restConfig;
            _securityService = securityService;
            _cacheStore = cacheStore;
        }

        /// <summary>
        /// Gets a list of all Producers in the system
        /// </summary>
        /// <returns>List<Producer></returns>
        public async Task<IEnumerable<Producer>> GetProducersAsync(bool preferOffline = false)
        {
            if (preferOffline == false)
            {
                var producerApi = GetProducerApi();

                // Fetch first and fall back to the cache; the cached list expires after seven
                // days.
                var response = await _cacheStore.FetchOrGetObjectAsync(_producerCacheKey, producerApi.GetProducers, expiresAt: DateTimeOffset.Now.AddDays(_producerCacheDays));
                if (response == null)
                {
                    // A missing list becomes empty so callers can enumerate without a null check.
                    response = new List<Producer>();
                }

                return response;
            }
            else
            { 
                // In offline mode the cache is read directly, without contacting the server.
                var cacheResult = await _cacheStore.GetObjectAsync<List<Producer>>(_producerCacheKey).ConfigureAwait(false);
                
                if (cacheResult.Data == null)
                {
                    // An empty cache forces an online fetch, so offline mode still returns data on
                    // first run.
                    return await GetProducersAsync(false).ConfigureAwait(false);
                }

                return cacheResult.Data; 
            }
        }

        /// <summary>
        /// Gets the CURRENT SELECTED producer from ID stored in cache
        /// </summary>
        /// <returns></returns>
        public async Task<Producer> GetCurrentProducerAsync()
        {
            // Get cached Current Producer ID
            var producerIdCacheResult = await _cacheStore.GetObjectAsync<string>(_currentProducerCacheKey);
            string producerId = producerIdCacheResult.Data;


            // If no Current Producer set it to the default
            if (producerId == null)
            {
                var loginToken = await _securityService.GetLoginTokenAsync();
                // With no stored choice, the default producer from the login token becomes the
                // current one and is saved for later calls.
                producerId = loginToken.GetDefaultProducerId();

                await SetCurrentProducerIdAsync(producerId);
            }
            
            // The stored list is checked first so the current producer resolves without a network
            // call while it is fresh.
            var cacheResult = await _cacheStore.GetObjectAsync<List<Producer>>(_producerCacheKey);
            var availableProducers = cacheResult.Data;

            // If we don't have the list of producers stored locally; if stored list has zero entries; or if stored list is older than 1 day, get the latest from server
            if (availableProducers == null ||
                availableProducers.Count == 0 ||
                cacheResult.CachedTimestamp < DateTimeOffset.Now.AddDays(-1))
            {
                // A refresh happens when the list is missing, empty or more than one day old; a
                // list cached two days ago is refetched even though its seven-day expiry has not
                // passed.
                var response = await _cacheStore
                    .GetOrFetchObjectAsync(_producerCacheKey, GetProducerApi().GetProducers, DateTimeOffset.Now.AddDays(_producerCacheDays));
                availableProducers = response.Data;
            }

            // Restage the user selected producer from the list returned by server
            try
            {
                // First throws when no producer matches the stored ID, for example after the user
                // loses access to it.
                return availableProducers.First(p => p.ProducerId == producerId);
            }
            catch
            {
                // Any failure, including a null list, yields a placeholder producer instead of an
                // exception.
                return GenerateInvalidProducer();
            }
        }

        /// <summary>
        /// Sets the passed producer as the current producer
        /// </summary>
        /// <param name="producer"></param>
        /// <returns></returns>
        public async Task SetCurrentProducerAsync(Producer producer)
        {
            await SetCurrentProducerIdAsync(producer.ProducerId);
        }

        private async Task SetCurrentProducerIdAsync(string producerId)
        {
            // Only the ID is stored, so the full producer is looked up again from the current list
            // on every read.
            await _cacheStore.InsertObjectAsync<string>(_currentProducerCacheKey, producerId);
        }

        private IProducersApi GetProducerApi()
        {
            var httpClient = _securityService.GetSecureHttpClient();
            // A new client is built on every call and never cached in this class.
            httpClient.BaseAddress = new Uri(_restConfig.ApiBase);

            try
            {
                return RestService.For<IProducersApi>(httpClient);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The placeholder has ID "0" and hides module features, so an unresolved producer cannot
        /// reach module info or call-ins.
        /// </summary>
        private static Producer GenerateInvalidProducer()
        {
            return new Producer
            {
                ProducerId = "0",
                Name = "Invalid Producer",
                TaxIdLastFour = "XXXX",

                // Make sure this is false
                ShowModuleInfo = false,
                AllowModuleCallIn = false
            };
        }
    }
}
