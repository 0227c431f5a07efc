/*
 * Reads and updates the futures alert profile through a Refit client built lazily from the secure
 * HttpClient. Read failures are rethrown as InvalidOperationException with the original inside.
 * Update failures are logged through the MvvmCross log and returned as UploadResult.Failed.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using MvvmCross.Platform.Logging;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.RestApi.Settings;
using ProducerAccessApp.Core.Security;
using System;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public class FuturesAlertProfileService : IFuturesAlertProfileService
    {
        private readonly ISecurityService _securityService;
        
        /// <summary>
        /// Obtained in the constructor from the injected provider, scoped to this class's type, and
        /// used only when an update fails.
        /// </summary>
        private readonly IMvxLog _log;

        private IFuturesAlertSettingsApi _futuresApi;

        public FuturesAlertProfileService(ISecurityService securityService, IMvxLogProvider logProvider)
        {
            _securityService = securityService;
            _log = logProvider.GetLogFor<FuturesAlertProfileService>();
        }

        public async Task<FuturesAlertProfile> GetFuturesAlertProfile()
        {
            try
            {
                return await GetFuturesApi().GetFuturesAlertProfile()
                    .ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                // Wrapping gives callers one exception type to catch, whatever the underlying HTTP
                // or client error was.
                throw new InvalidOperationException("Unable to retrieve futures alerts profile", ex);
            }
        }

        public async Task<UploadResult> UpdateFuturesAlertProfile(FuturesAlertProfile profile)
        {
            try
            {
                await GetFuturesApi().UpdateFuturesAlertProfile(profile)
                    .ConfigureAwait(false);
                return UploadResult.Completed;
            }
            catch(Exception ex)
            {
                // The error is logged before returning, because the Failed result carries no
                // detail about the cause.
                _log.ErrorException("Failed to update futures alert profile", ex);
                return UploadResult.Failed;
            }
        }

        private IFuturesAlertSettingsApi GetFuturesApi()
        {
            if (_futuresApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();

                // Stored after the first successful build. A throw leaves the field null, so the
                // next call tries again.
                _futuresApi = Refit.RestService.For<IFuturesAlertSettingsApi>(httpClient);
            }

            return _futuresApi;
        }
    }
}
