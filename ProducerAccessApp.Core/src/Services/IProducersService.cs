using MemberAccess.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{
    /// <summary>
    /// Lists the producers tied to the login and tracks the one the user acts for.
    /// </summary>
    public interface IProducersService
    {
        /// <summary>
        /// Gets producers associated to a login.
        /// </summary>
        /// <param name="preferOffline">Flag to indicate to prefer local cache over API</param>
        /// <returns>A list of producers.</returns>
        Task<IEnumerable<Producer>> GetProducersAsync(bool preferOffline = false);

        /// <summary>
        /// Gets the "current" producer, which would have been the last one set or the first in the producer list.
        /// </summary>
        /// <returns>The current producer.</returns>
        Task<Producer> GetCurrentProducerAsync();

        /// <summary>
        /// Sets the "current" producer.
        /// </summary>
        /// <param name="producer">The producer.</param>
        /// <returns>Task.</returns>
        Task SetCurrentProducerAsync(Producer producer);
    }
}
