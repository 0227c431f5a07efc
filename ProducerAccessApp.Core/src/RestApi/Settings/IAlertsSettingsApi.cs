/*
 * Refit interface that reads and saves the alerts profile; the update posts the whole
 * AlertsProfile object as the request body.
 */
using System.Threading.Tasks;
using MemberAccess.Core.Models.Settings;
using MemberAccess.Core.Models.Settings.Alerts;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    [RefitInternalGenerated.Preserve]
    public interface IAlertsSettingsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/settings/GetAlertsProfile")]
        Task<AlertsProfile> GetAlertsProfile();

        [Post("/device/v1/settings/UpdateAlertsProfile")]
        Task UpdateAlertsProfile(AlertsProfile profile);
    }
}
