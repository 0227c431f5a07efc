using System.Collections.Generic;
using System.Threading.Tasks;
using MemberAccess.Core.Models;
using Refit;

namespace ProducerAccessApp.Core.RestApi
{
    /// <summary>
    /// The producers the signed-in member may act for.
    /// </summary>
    public interface IProducersApi
    {
        [Get("/producers")]
        Task<List<Producer>> GetProducers();

        [Get("/producers/{producerId}")]
        Task<List<Producer>> GetProducerById(string producerId);
    }
}
