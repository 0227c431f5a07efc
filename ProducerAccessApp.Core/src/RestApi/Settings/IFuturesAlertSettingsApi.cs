/*
 * Refit interface that gets and updates the futures alert profile, posting the whole profile
 * object as the request body on update.
 */
using System.Threading.Tasks;
using MemberAccess.Core.Models.Settings.Alerts;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    [RefitInternalGenerated.Preserve]
    public interface IFuturesAlertSettingsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/Settings/GetFuturesAlertProfile")]
        Task<FuturesAlertProfile> GetFuturesAlertProfile();

        [Post("/device/v1/Settings/UpdateFuturesAlertProfile")]
        Task UpdateFuturesAlertProfile(FuturesAlertProfile profile);
    }
}
