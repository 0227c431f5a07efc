using MemberAccess.Core.Models.Settings.Alerts;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    /// <summary>
    /// Refit contract for the text-message numbers on the user's account.
    /// </summary>
    public interface ITextNumbersSettingsApi
    {
        [Headers("Authorization: Bearer")]
        [Get("/settings/TextNumbers")]
        Task<List<TextNumber>> GetTextNumbers();

        /// <summary>
        /// Posts the number as a JSON body.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/settings/TextNumbers")]
        Task Add([Body(BodySerializationMethod.Json)]TextNumber number);

        /// <summary>
        /// The number goes in the URL path, so Refit URL-encodes its characters.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Delete("/settings/TextNumbers/{number}")]
        Task Delete(string number);
    }
}
