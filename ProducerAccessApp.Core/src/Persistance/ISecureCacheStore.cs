/*
 * Smaller keyed store for sensitive objects such as the login token: get, insert and remove, with
 * no expiry.
 */
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Persistance
{
    public interface ISecureCacheStore
    {
        Task<T> GetObjectAsync<T>(string key);
        Task InsertObjectAsync<T>(string key, T value);
        Task RemoveObjectAsync(string key);
        Task RemoveAllAsync();
    }
}
