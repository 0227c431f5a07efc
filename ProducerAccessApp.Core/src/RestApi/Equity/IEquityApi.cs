/*
 * Refit interface that gets a producer's equity balances by type as a list, with producerId in the
 * query string.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Equity;
using Refit;

namespace ProducerAccessApp.Core.RestApi.Equity
{
    [RefitInternalGenerated.Preserve]
    public interface IEquityApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/Equity/GetEquity?producerId={producerId}")]
        Task<List<EquityTypeBalance>> GetEquity(string producerId);
    }
}
