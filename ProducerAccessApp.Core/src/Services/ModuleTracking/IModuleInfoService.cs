/*
 * Declares one asynchronous lookup of the module info summaries for a given producer id.
 */
using MemberAccess.Core.Models.ModuleTracking;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.ModuleTracking
{
    public interface IModuleInfoService
    {
        Task<IEnumerable<ModuleInfoSummary>> GetModuleInfoSummariesAsync(string producerId);
    }
}
