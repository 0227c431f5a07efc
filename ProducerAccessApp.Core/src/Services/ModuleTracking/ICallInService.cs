/*
 * Declares asynchronous access to a producer's call-in accounts and a gin's call-in options, plus
 * two ways to send a call-in.
 */
using MemberAccess.Core.Models.ModuleTracking;
using ProducerAccessApp.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.ModuleTracking
{
    public interface ICallInService
    {
        Task<IEnumerable<CallInAccount>> GetCallInAccountsAsync(string producerId);

        Task<CallInAccount> GetCallInAccountAsync(string producerId, string accountId);

        Task<GinCallInOptions> GetGinCallInOptions(int ginCode);

        /// <summary>
        /// AddCallIn returns a full UploadResult, while TryUploadCallIn returns only a bool.
        /// </summary>
        Task<UploadResult> AddCallIn(string producerId, CallIn callin);

        Task<bool> TryUploadCallIn(string producerId, CallIn callIn);
    }
}
