/*
 * Reads and updates the alerts profile on the server through a lazily built Refit client. A failed
 * read is wrapped in an InvalidOperationException that keeps the original as its inner exception.
 * A failed update is reported as an UploadResult value instead of an exception.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.RestApi.Settings;
using ProducerAccessApp.Core.Security;
using System;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public class AlertsProfileService : IAlertsProfileService
    {
        private readonly ISecurityService _securityService;
        /// <summary>
        /// Null until GetAlertsApi first runs, then reused for both reads and updates.
        /// </summary>
        private IAlertsSettingsApi _alertsApi;


        public AlertsProfileService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        public async Task<AlertsProfile> GetAlertsProfileAsync()
        {
            try
            {
                return await GetAlertsApi().GetAlertsProfile().ConfigureAwait(false);
            }
            catch(Exception ex)
            {
                // The inner exception preserves the original cause for callers that log or inspect
                // it.
                throw new InvalidOperationException("Unable to retrieve alerts profile", ex);
            }
        }

        public async Task<UploadResult> UpdateAlertsProfileAsync(AlertsProfile profile)
        {
            try
            {
                await GetAlertsApi().UpdateAlertsProfile(profile).ConfigureAwait(false);
                return UploadResult.Completed;
            }
            catch
            {
                // Every exception, including a client build failure, maps to Failed, and the
                // exception itself is discarded.
                return UploadResult.Failed;
            }
        }

        private IAlertsSettingsApi GetAlertsApi()
        {
            if (_alertsApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                _alertsApi = Refit.RestService.For<IAlertsSettingsApi>(httpClient);
            }

            return _alertsApi;
        }
    }
}
