/*
 * Fetches a producer's statement summaries for one crop year through the cache store, keyed by
 * crop year and producer. The cache store receives a delegate that calls the lazily built Refit
 * statements API, a 30-second span and a seven-day expiry. A null result comes back as an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Invoicing;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.RestApi.Invoicing;
using ProducerAccessApp.Core.Security;
using Refit;

namespace ProducerAccessApp.Core.Services.Invoicing
{
    public class StatementService : IStatementsService
    {
        private readonly ICacheStore _cacheStore;
        private readonly IRestApiConfig _restConfig;
        private readonly ISecurityService _securityService;
        private IStatementsApi _statementsApi;

        /// <summary>
        /// The crop year is placed before the producer id with nothing between them, so the key is
        /// the two values run together after "Statements_".
        /// </summary>
        private const string _statementsCacheKeyFormat = "com.cyleria.MemberAccessApp.StatementsService.Statements_{0}{1}";
        private const int _statementsCacheMaxDays = 7;

        public StatementService(
            ICacheStore cacheStore,
            IRestApiConfig restConfig,
            ISecurityService securityService)
        {
            _cacheStore = cacheStore;
            _restConfig = restConfig;
            _securityService = securityService;
        }

        public async Task<IEnumerable<StatementSummary>> GetStatementsAsync(string producerId, int cropYear)
        {
            // The argument order must match the format: crop year goes into {0} and the producer
            // id into {1}.
            var cacheKey = string.Format(_statementsCacheKeyFormat, cropYear, producerId);
            var statements = await _cacheStore.FetchOrGetObjectAsync(
                cacheKey,
                () =>
                {
                    return GetStatementsApi().GetStatements(producerId, cropYear);
                },
                TimeSpan.FromSeconds(30),
                DateTimeOffset.Now.AddDays(_statementsCacheMaxDays)).ConfigureAwait(false);
            // Null from the cache or the server becomes an empty list, so callers never receive
            // null.
            statements = statements ?? new List<StatementSummary>();

            return statements;
        }

        private IStatementsApi GetStatementsApi()
        {
            // Created on first use and reused, capturing the secure HTTP client and base address
            // at that moment.
            if (_statementsApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                _statementsApi = RestService.For<IStatementsApi>(httpClient);
            }

            return _statementsApi;
        }
    }
}
