/*
 * Refit interface for the stored text numbers: it reads them, adds one by posting a TextNumber,
 * and deletes one by posting the number itself.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Settings.Alerts;
using Refit;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    [RefitInternalGenerated.Preserve]
    public interface ITextNumbersSettingsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/settings/GetTextNumbers")]
        Task<List<TextNumber>> GetTextNumbers();

        [Post("/device/v1/settings/AddTextNumber")]
        Task Add(TextNumber number);

        /// <summary>
        /// Body makes the raw string the request content rather than a query value.
        /// </summary>
        [Post("/device/v1/settings/DeleteTextNumber")]
        Task Delete([Body] string number);
    }
}
