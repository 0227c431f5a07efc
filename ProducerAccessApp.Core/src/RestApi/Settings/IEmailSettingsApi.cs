/*
 * Refit interface that reads the email settings and posts an updated EmailSettings object back as
 * the request body.
 */
using System.Threading.Tasks;
using MemberAccess.Core.Models.Settings;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Settings
{
    [RefitInternalGenerated.Preserve]
    public interface IEmailSettingsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/settings/GetEmailSettings")]
        Task<EmailSettings> GetEmailSettings();

        [Post("/device/v1/settings/UpdateEmailSettings")]
        Task UpdateEmailSettings(EmailSettings emailSettings);
    }
}
