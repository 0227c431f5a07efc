/*
 * Declares asynchronous reading of the alerts profile and its update, with the update reporting an
 * UploadResult.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using ProducerAccessApp.Core.Models;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public interface IAlertsProfileService
    {
        Task<AlertsProfile> GetAlertsProfileAsync();

        Task<UploadResult> UpdateAlertsProfileAsync(AlertsProfile profile);
    }
}
