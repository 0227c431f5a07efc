/*
 * Declares asynchronous retrieval of email settings and their update, which returns an
 * UploadResult for the upload.
 */
using MemberAccess.Core.Models.Settings;
using ProducerAccessApp.Core.Models;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public interface IEmailSettingsService
    {
        Task<EmailSettings> GetEmailSettings();
        Task<UploadResult> UpdateEmailSettings(EmailSettings emailSettings);
    }
}
