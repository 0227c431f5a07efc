/*
 * Declares a Refit client for producer account data, where Refit builds the HTTP calls from the
 * route attributes and fills each {name} placeholder from the parameter of that name. Calls for
 * one account put the account id in the path, and the producer id and summary type in the query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Class;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Skt;
using Refit;

namespace ProducerAccessApp.Core.RestApi
{
    public interface IAccountsApi
    {
        [Get("/skt/account?producerId={producerId}&cropYear={cropYear}")]
        Task<List<Account>> GetAccounts(string producerId, int cropYear);

        [Get("/skt/account/{accountId}?producerId={producerId}&summaryType={summaryType}")]
        Task<ScaleTicketSummary> GetScaleTicketSummary(string producerId, long accountId, SummaryType summaryType);

        [Get("/skt/account/{accountId}/ticket?producerId={producerId}&summaryType={summaryType}")]
        Task<List<ScaleTicket>> GetScaleTickets(string producerId, long accountId, SummaryType summaryType);

        [Get("/class/account/{accountId}?producerId={producerId}&summaryType={summaryType}")]
        Task<ClassSummary> GetClassSummary(string producerId, long accountId, SummaryType summaryType);
    }
}
