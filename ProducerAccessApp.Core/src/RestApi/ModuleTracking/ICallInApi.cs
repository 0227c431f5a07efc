using MemberAccess.Core.Models.ModuleTracking;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.ModuleTracking
{
    /// <summary>
    /// Refit contract for gin call-in accounts and pickups; the [Headers("Authorization: Bearer")]
    /// on each call relies on the HTTP client supplying the token value.
    /// </summary>
    public interface ICallInApi
    {
        // Returns all the gin call in accounts for a given producer
        [Headers("Authorization: Bearer")]
        [Get("/producers/{producerId}/CallInAccounts")]
        Task<List<CallInAccount>> GetCallInAccounts(string producerId);
        
        // Returns a single gin call in account
        [Headers("Authorization: Bearer")]
        [Get("/producers/{producerId}/CallInAccounts/{accountId}")]
        Task<CallInAccount> GetCallInAccount(string producerId, string accountId);

        // Get call in options
        [Headers("Authorization: Bearer")]
        [Get("/callinoptions/{ginCode}")]
        Task<GinCallInOptions> GetGinCallInOptions(int ginCode);

        // Post a call in
        [Headers("Authorization: Bearer")]
        [Post("/producers/{producerId}/CallIn")]
        Task AddCallIn(string producerId, CallIn callIn);
        
    }
}
