using MemberAccess.Core.Models.Settings.Alerts;
using Refit;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    /// <summary>
    /// Refit contract for the signed-in user's futures alert profile.
    /// </summary>
    public interface IFuturesAlertSettingsApi
    {
        [Headers("Authorization: Bearer")]
        [Get("/settings/futuresalertprofile")]
        Task<FuturesAlertProfile> GetFuturesAlertProfile();

        /// <summary>
        /// PUT sends the whole profile as JSON, replacing what is stored.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/settings/futuresalertprofile")]
        Task UpdateFuturesAlertProfile([Body(BodySerializationMethod.Json)] FuturesAlertProfile profile);
    }
}
