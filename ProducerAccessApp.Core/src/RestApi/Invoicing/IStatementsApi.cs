/*
 * Refit interface for invoicing statements: GetStatements lists a producer's statement summaries
 * for one crop year, while GetStatement fetches a single summary by statement number. Both put
 * their arguments into the query string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Invoicing;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Invoicing
{
    [RefitInternalGenerated.Preserve]
    public interface IStatementsApi
    {
        HttpClient Client { get; }

        [Get("/device/v1/invoicing/GetStatements?producerId={producerId}&cropYear={cropYear}")]
        Task<List<StatementSummary>> GetStatements(string producerId, int cropYear);

        [Get("/device/v1/invoicing/GetStatement?producerId={producerId}&statementNo={statementNo}")]
        Task<StatementSummary> GetStatement(string producerId, string statementNo);
    }
}
