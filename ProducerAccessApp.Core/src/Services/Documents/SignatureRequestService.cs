/*
 * Fetches a producer's signature requests through a Refit client built over the secure HttpClient,
 * with the configured API base address. The client is created on first use and reused for the life
 * of the service. Any failure, including one while building the client, returns an empty list
 * instead of throwing.
 */
using MemberAccess.Core.Models.Documents;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.RestApi.Documents;
using System;
using ProducerAccessApp.Core.Security;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Documents
{
    public class SignatureRequestService : ISignatureRequestService
    {
        private readonly IRestApiConfig _restConfig;
        private readonly ISecurityService _securityService;

        /// <summary>
        /// Null until GetSignatureRequestApi first runs, then reused. If building the client
        /// throws, the field stays null and the next call tries again.
        /// </summary>
        private ISignatureRequestApi _signatureRequestApi;

        public SignatureRequestService(IRestApiConfig restConfig, ISecurityService securityService)
        {
            _restConfig = restConfig;
            _securityService = securityService;
        }

        /// <summary>
        /// Requests signature requests from the server for the given producer
        /// </summary>
        /// <param name="producerId"></param>
        /// <param name="showAll"></param>
        /// <returns></returns>
        public async Task<IEnumerable<SignatureRequest>> GetSignatureRequestsAsync(string producerId, bool showAll = false)
        {
            try
            { return await GetSignatureRequestApi().GetSignatureRequests(producerId, showAll); }
            catch (Exception)
            {
                // A failed call and a producer with no requests both return an empty list, so
                // callers cannot tell them apart.
                return new List<SignatureRequest>();
            }
        }

        private ISignatureRequestApi GetSignatureRequestApi()
        {
            if (_signatureRequestApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                _signatureRequestApi = Refit.RestService.For<ISignatureRequestApi>(httpClient);
            }

            return _signatureRequestApi;
        }
    }
}
