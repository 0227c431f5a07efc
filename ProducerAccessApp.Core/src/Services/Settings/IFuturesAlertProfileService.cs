/*
 * Declares asynchronous getting and updating of the futures alert profile, with each update
 * returning an UploadResult.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using ProducerAccessApp.Core.Models;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public interface IFuturesAlertProfileService
    {
        Task<FuturesAlertProfile> GetFuturesAlertProfile();
        Task<UploadResult> UpdateFuturesAlertProfile(FuturesAlertProfile profile);
    }
}
