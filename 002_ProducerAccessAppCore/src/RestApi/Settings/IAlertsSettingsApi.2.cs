using MemberAccess.Core.Models.Settings.Alerts;
using Refit;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    /// <summary>
    /// Refit contract for the signed-in user's alerts profile; no producer id is sent.
    /// </summary>
    public interface IAlertsSettingsApi
    {
        [Headers("Authorization: Bearer")]
        [Get("/settings/alertsprofile")]
        Task<AlertsProfile> GetAlertsProfile();

        /// <summary>
        /// Sends the whole profile as JSON through PUT, so the body should carry every field, not
        /// just the changed ones.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/settings/alertsprofile")]
        Task UpdateAlertsProfile([Body(BodySerializationMethod.Json)] AlertsProfile profile);
    }
}
