/*
 * Contract of the general cache: typed objects stored by string key with an optional absolute
 * expiry, plus helpers that combine a cache read with a fetch function. Reads return a wrapper
 * whose Data callers check, treating null as nothing stored.
 */
using ProducerAccessApp.Core.Models;
using System;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Persistance
{
    public interface ICacheStore
    {
        Task<GetResult<T>> GetObjectAsync<T>(string key);
        Task InsertObjectAsync<T>(string key, T value, DateTimeOffset? expiresAt = null);
        Task RemoveObjectAsync(string key);
        Task RemoveAllAsync();
        Task<GetFetchResult<T>> GetOrFetchObjectAsync<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? expiresAt = null);
        Task<T> FetchOrGetObjectAsync<T>(string key, Func<Task<T>> fetchFunc, TimeSpan? fetchTimeout = null, DateTimeOffset? expiresAt = null);
        IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? expiresAt = null);
        Task ClearExpired();
        Task<bool> ExistsAsync(string key);
    }
}
