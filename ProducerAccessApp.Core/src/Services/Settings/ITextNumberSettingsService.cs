/*
 * Declares asynchronous listing, adding and deleting of text numbers, where add and delete return
 * no result value.
 */
using MemberAccess.Core.Models.Settings.Alerts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Settings
{
    public interface ITextNumberSettingsService
    {
        Task<List<TextNumber>> GetTextNumbersAsync();

        Task AddAsync(TextNumber number);

        Task DeleteAsync(TextNumber number);
    }
}
