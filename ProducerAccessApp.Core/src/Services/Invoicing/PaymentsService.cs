/*
 * Fetches a producer's payments through the cache store, optionally filtered by start date, end
 * date and check type. Each filter combination gets its own cache key, so results for different
 * filters are cached separately. When the cache store invokes the fetch delegate, it calls the
 * Refit payments API, which is built lazily on the secure HTTP client. The returned list is never
 * null and is sorted newest paid date first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class PaymentsService : IPaymentsService
    {
        private readonly ICacheStore _cacheStore;
        private readonly IRestApiConfig _restConfig;
        private readonly ISecurityService _securityService;
        private IPaymentsApi _paymentsApi;

        /// <summary>
        /// Number of days until a cached payment list expires, measured from the time of the
        /// request.
        /// </summary>
        private const int _paymentsCacheMaxDays = 7;

        public PaymentsService(
            ICacheStore cacheStore,
            IRestApiConfig restConfig,
            ISecurityService securityService)
        : base()
        {
            _cacheStore = cacheStore;
            _restConfig = restConfig;
            _securityService = securityService;
        }

        /// <summary>
        /// Passes the cache store the fetch delegate, a 30-second span and an expiry seven days
        /// from now. The API client is created only if the delegate actually runs.
        /// </summary>
        public async Task<List<PaymentInfo>> GetPaymentsAsync(string producerId, DateTime? startDate = null, DateTime? endDate = null, int? checkType = null)
        {
            var cacheKey = GetPaymentInfoCacheKey(producerId, startDate, endDate, checkType);
            var payments = await _cacheStore.FetchOrGetObjectAsync(
                cacheKey,
                () =>
                {
                    return GetPaymentsApi().GetPayments(producerId, startDate, endDate, checkType);
                },
                TimeSpan.FromSeconds(30),
                DateTimeOffset.Now.AddDays(_paymentsCacheMaxDays)).ConfigureAwait(false);

            // A null result from the cache or the server becomes an empty list, so callers can
            // enumerate it without checking.
            payments = payments ?? new List<PaymentInfo>();
            // The order is applied on every call after the cache lookup, so it does not depend on
            // how the cached data was stored.
            payments = payments.OrderByDescending(p => p.PaidDate).ToList();
            return payments;
        }
        private string GetPaymentInfoCacheKey(string producerId, DateTime? startDate, DateTime? endDate, int? checkType)
        {
            var sDate = string.Empty;
            var eDate = string.Empty;
            var cType = string.Empty;
            if (startDate.HasValue)
            {
                // Dates use the current culture's default string format, so the same date can give
                // a different key under another culture. An absent filter leaves its slot empty:
                // producer "12" with only check type 3 gives a key ending "Payments_12___3".
                sDate = startDate.Value.ToString();
            }
            if (endDate.HasValue)
            {
                eDate = endDate.Value.ToString();
            }
            if (checkType.HasValue)
            {
                cType = checkType.Value.ToString();
            }
            // Parts are joined with a separator, so producer "12" with check type 3 and producer
            // "123" with none get different keys.
            return string.Format("com.cyleria.MemberAccessApp.PaymentsService.Payments_{0}_{1}_{2}_{3}", 
                                       producerId,
                                                 sDate,
                                                        eDate,
                                                              cType);

        }
        /// <summary>
        /// Built on first use and then reused, with the base address fixed at creation.
        /// </summary>
        private IPaymentsApi GetPaymentsApi()
        {
            if (_paymentsApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                _paymentsApi = RestService.For<IPaymentsApi>(httpClient);
            }

            return _paymentsApi;
        }
    }
}
