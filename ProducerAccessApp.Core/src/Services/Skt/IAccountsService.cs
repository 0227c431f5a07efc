/*
 * Declares asynchronous lookups of a producer's accounts for a crop year, of one account by its
 * long id, and of that account's scale ticket summary, scale tickets and class summary.
 */
using MemberAccess.Core.Models.Class;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Skt;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Skt
{
    public interface IAccountsService
    {
        Task<IEnumerable<Account>> GetAccountsAsync(string producerId, int cropYear);

        /// <summary>
        /// The account id here is a long, unlike the string account id that the call-in service
        /// takes.
        /// </summary>
        Task<Account> GetAccountAsync(string producerId, long accountId);

        /// <summary>
        /// All three summary calls cover the year to date unless another SummaryType is passed.
        /// </summary>
        Task<ScaleTicketSummary> GetScaleTicketSummaryAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate);

        Task<IEnumerable<ScaleTicket>> GetScaleTicketsAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate);

        Task<ClassSummary> GetClassSummaryAsync(string producerId, long accountId, SummaryType summaryType = SummaryType.YearToDate);
    }
}    
