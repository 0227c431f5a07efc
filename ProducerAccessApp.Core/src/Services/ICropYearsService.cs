/*
 * Declares asynchronous lookups for the current crop year and the list of crop years.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{
    public interface ICropYearsService
    {
        Task<int> GetCurrentCropYearAsync();
        Task<IEnumerable<int>> GetCropYearsAsync();
    }
}
