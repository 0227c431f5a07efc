using MemberAccess.Core.Models.Settings;
using Refit;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    /// <summary>
    /// Refit contract for the signed-in user's e-mail settings.
    /// </summary>
    public interface IEmailSettingsApi
    {
        [Headers("Authorization: Bearer")]
        [Get("/settings/Email")]
        Task<EmailSettings> GetEmailSettings();

        /// <summary>
        /// PUT replaces the settings with the JSON body, so send the full object.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/settings/Email")]
        Task UpdateEmailSettings([Body(BodySerializationMethod.Json)] EmailSettings emailSettings);
    }
}
