/*
 * Lists, adds and deletes text numbers on the server through a Refit client created on first use
 * from the secure HttpClient. Each operation turns any failure into an InvalidOperationException
 * holding the original, so callers handle a single exception type. Nothing is cached locally, so
 * every call goes to the server.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using ProducerAccessApp.Core.RestApi.Settings;
using ProducerAccessApp.Core.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Platform.Logging;

namespace ProducerAccessApp.Core.Services.Settings
{
    public class TextNumberSettingsService : ITextNumberSettingsService
    {
        private readonly ISecurityService _securityService;

        private ITextNumbersSettingsApi _textNumbersApi;

        public TextNumberSettingsService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        public async Task<List<TextNumber>> GetTextNumbersAsync()
        {
            try
            {
                return await GetTextNumbersApi().GetTextNumbers();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to retrieve text numbers", ex);
            }
        }

        public async Task AddAsync(TextNumber number)
        {
            try
            {
                await GetTextNumbersApi().Add(number);
            }
            catch (Exception ex)
            {
                // The message includes the number that failed, read from the argument.
                throw new InvalidOperationException($"Unable to add text number {number.Number}", ex);
            }
        }

        public async Task DeleteAsync(TextNumber number)
        {
            try
            {
                // Only the Number value is sent for deletion, not the whole object.
                await GetTextNumbersApi().Delete(number.Number);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to delete text number {number.Number}", ex);
            }
        }

        private ITextNumbersSettingsApi GetTextNumbersApi()
        {
            if (_textNumbersApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                // Kept in a field after the first successful build. A failure leaves it null and
                // is wrapped by the calling method.
                _textNumbersApi = Refit.RestService.For<ITextNumbersSettingsApi>(httpClient);
            }

            return _textNumbersApi;
        }
    }
}
