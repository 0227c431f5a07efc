/*
 * Declares an asynchronous lookup of a producer's signature requests; showAll defaults to false
 * when callers omit it.
 */
using MemberAccess.Core.Models.Documents;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Documents
{
    public interface ISignatureRequestService
    {
        Task<IEnumerable<SignatureRequest>> GetSignatureRequestsAsync(string producerId, bool showAll = false);
    }
}
