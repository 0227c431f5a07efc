using MemberAccess.Core.Models.Invoicing;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Invoicing
{
    /// <summary>
    /// Service interface to manage and retrieve statements.
    /// </summary>
    public interface IStatementsService
    {
        /// <summary>
        /// Gets the statements associated to a producer for a particular crop year.
        /// </summary>
        /// <param name="producerId">The producer identifier.</param>
        /// <param name="cropYear">The crop year.</param>
        /// <returns>A list of statement summaries.</returns>
        Task<IEnumerable<StatementSummary>> GetStatementsAsync(string producerId, int cropYear);
    }
}
