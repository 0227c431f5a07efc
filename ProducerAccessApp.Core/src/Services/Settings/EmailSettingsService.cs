/*
 * Reads and updates email settings on the server through a Refit client created on first use from
 * the secure HttpClient. A failed read becomes an InvalidOperationException carrying the original
 * error. A failed update returns UploadResult.Failed, so callers check the result rather than
 * catch an exception.
 */
using MemberAccess.Core.Models.Settings;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.RestApi.Settings;
using ProducerAccessApp.Core.Security;
using System;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public class EmailSettingsService : IEmailSettingsService
    {
        private readonly ISecurityService _securityService;

        private IEmailSettingsApi _emailApi;

        public EmailSettingsService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        public async Task<EmailSettings> GetEmailSettings()
        {
            try
            {
                return await GetEmailSettingsApi().GetEmailSettings()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The inner exception keeps the original cause for callers that log or inspect it.
                throw new InvalidOperationException("Unable to retrieve email address", ex);
            }
        }

        public async Task<UploadResult> UpdateEmailSettings(EmailSettings emailSettings)
        {
            try
            {
                await GetEmailSettingsApi().UpdateEmailSettings(emailSettings)
                    .ConfigureAwait(false);
                return UploadResult.Completed;
            }
            catch
            {
                // The cause is not kept here, so callers only see Failed.
                return UploadResult.Failed;
            }
        }

        private IEmailSettingsApi GetEmailSettingsApi()
        {
            if (_emailApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                // Building the client happens inside the callers' try blocks, so a failure here
                // takes the same error path as a failed request.
                _emailApi = Refit.RestService.For<IEmailSettingsApi>(httpClient);
            }

            return _emailApi;
        }
    }
}
