/*
 * Refit client for crop years, with the full list and the current year each fetched by a
 * parameterless GET.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace ProducerAccessApp.Core.RestApi
{
    interface ICropYearsApi
    {
        [Get("/crop-years")]
        Task<List<int>> GetCropYears();

        [Get("/crop-year/current")]
        Task<int> GetCurrentCropYear();
    }
}
