/*
 * Refit interface that fetches signature requests for one producer; producerId and showAll are
 * placed into the query string, and the reply is read as a list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Documents;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Documents
{
    [RefitInternalGenerated.Preserve]
    public interface ISignatureRequestApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/signaturerequests/GetSignatureRequests?producerId={producerId}&showAll={showAll}")]
        Task<List<SignatureRequest>> GetSignatureRequests(string producerId, bool showAll);
    }
}
