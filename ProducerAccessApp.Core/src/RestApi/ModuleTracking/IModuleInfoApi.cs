/*
 * Declares a Refit HTTP client contract that fetches a producer's module info summaries, sending a
 * bearer Authorization header.
 */
using MemberAccess.Core.Models.ModuleTracking;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.ModuleTracking
{
    public interface IModuleInfoApi
    {
        [Headers("Authorization: Bearer")]
        [Get("/Producers/{producerId}/ModuleInfo")]
        Task<List<ModuleInfoSummary>> GetModuleInfoSummaries(string producerId);
    }
}
