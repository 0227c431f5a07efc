using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{

    public class CropYearsService : ICropYearsService
    {
        readonly ICacheStore _cacheStore;
        readonly IRestApiConfig _restConfig;
        readonly ISecurityService _securityService;
        ICropYearsApi _cropYearsApi;
        const string _cropYearsKey = "com.cyleria.CropYearsService.CropYears";
        const int _maxCacheDays = 7;
        const string _currentCropYearKey = "com.cyleria.CropYearsService.CurrentCropYear";

        public CropYearsService(ICacheStore cacheStore, IRestApiConfig restConfig, ISecurityService securityService)
        {
            _cacheStore = cacheStore;
            _restConfig = restConfig;
            _securityService = securityService;
        }


        /// <summary>
        /// Gets the list of crop years
        /// </summary>
        /// <returns>
        /// Enumerable list of ints representing the crop years
        /// </returns>
        public async Task<IEnumerable<int>> GetCropYearsAsync()
        {

            var cropYearsApi = GetCropYearsApi();

            try
            {

                // Cached under a fixed key for seven days from now; within that window the API is
                // not called.
                var cropYears =
                    await _cacheStore.GetOrFetchObjectAsync(_cropYearsKey,
                        cropYearsApi.GetCropYears, DateTime.Now.AddDays(_maxCacheDays));

                // A cached or fetched result with no data becomes an empty list, so callers never
                // get null.
                return cropYears.Data ?? new List<int>();
            }
            catch
            {
                // Connectivity or other issue.  Return offline result.
                return new int[0];
            }
        }

        /// <summary>
        /// Gets the current crop year
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetCurrentCropYearAsync()
        {
            var cropYearsApi = GetCropYearsApi();

            try
            {
                var currentCropYear =
                    await _cacheStore.GetOrFetchObjectAsync(_currentCropYearKey,
                        cropYearsApi.GetCurrentCropYear, DateTime.Now.AddDays(_maxCacheDays));

                return currentCropYear.Data;
            }
            catch
            {
                // Connectivity or other issue.  Return important but not essential info.
                return DateTime.Now.Year;
            }
        }

        /// <summary>
        /// The client is built lazily on first use and reused by both methods; the base address is
        /// read from config only at that point.
        /// </summary>
        private ICropYearsApi GetCropYearsApi()
        {
            // Create one instance of the service
            if (_cropYearsApi == null)
            {
                var client = _securityService.GetSecureHttpClient();
                client.BaseAddress = new Uri(_restConfig.ApiBase);

                // Create a strongly typed API using refit.
                _cropYearsApi = RestService.For<ICropYearsApi>(client);
            }

            return _cropYearsApi;
        }
    }
}
