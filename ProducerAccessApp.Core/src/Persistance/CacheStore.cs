/*
 * Wraps Akavache's per-user blob cache behind ICacheStore, adding cache-first and fetch-first
 * reads around a caller-supplied fetch function. GetObjectAsync is the base read and turns any
 * error into a default result. The synchronous GetObject helper blocks on it and is used inside
 * the fetch and timeout continuations. Every successful fetch writes its value back under the same
 * key.
 */
using Akavache;
using ProducerAccessApp.Core.Models;
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Persistance
{
    public class CacheStore : ICacheStore
    {
        private IBlobCache _cache;

        public CacheStore() {
            // Setup runs before UserAccount is read, so the global cache is initialized first.
            AkavacheSetup.Setup();
            _cache = BlobCache.UserAccount;
        }

        public async Task<GetResult<T>> GetObjectAsync<T>(string key)
        {

            try
            {
                // Creation time doubles as an existence check: null means the key is absent, so
                // the object read is skipped and Data stays default.
                var dateCreated = await _cache.GetCreatedAt(key);

                return new GetResult<T>()
                {
                    CachedTimestamp = dateCreated,
                    Data = dateCreated.HasValue ? await _cache.GetObject<T>(key) : default(T)
                };
            }
            catch(System.Exception)
            {
                // Any failure yields default Data and a null timestamp, which callers read as a
                // cache miss.
                return new GetResult<T> { Data = default(T) };
            }

        }

        public async Task InsertObjectAsync<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            await _cache.InsertObject<T>(key, value, absoluteExpiration);
        }
        public async Task RemoveObjectAsync(string key)
        {
            await _cache.Invalidate(key);
        }
        public async Task RemoveAllAsync()
        {
            await _cache.InvalidateAll();
            // Flushing after invalidating makes the task complete only once the deletions are
            // written out.
            await _cache.Flush();
        }
        public async Task<GetFetchResult<T>> GetOrFetchObjectAsync<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {

            var fetchResult = new GetFetchResult<T>();

            var getResult = await GetObjectAsync<T>(key);
            fetchResult.Data = getResult.Data;
            fetchResult.CachedTimestamp = getResult.CachedTimestamp;
            fetchResult.FromCache = getResult.CachedTimestamp.HasValue;

            // The fetch starts even on a cache hit, so a stale cached value is returned at once
            // while the cache refreshes in the background.
            var taskRes = fetchFunc();

            // update cache
            taskRes.ContinueWith(async delegate {
                // Result does not block or throw here because the continuation runs only after a
                // successful fetch; a failed fetch leaves the cache untouched.
                var res = taskRes.Result;
                await InsertObjectAsync<T>(key, res, absoluteExpiration);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            // return from cache at once if exists
            if (fetchResult.FromCache)
            {
                return fetchResult;
            }

            // await fresh result if no cache exists
            try
            {
                fetchResult.Data = await taskRes;
                fetchResult.FetchError = false;
            }
            catch (Exception)
            {
                // On a miss with a failed fetch, Data stays default and FetchError is set; the
                // cache-hit path never sets FetchError.
                fetchResult.FetchError = true;
            }


            return fetchResult;
        }
        public async Task<T> FetchOrGetObjectAsync<T>(string key, Func<Task<T>> fetchFunc, TimeSpan? fetchTimeout = null, DateTimeOffset? absoluteExpiration = null)
        {
            T result;

            // get fresh data
            var actionTask = fetchFunc().ContinueWith(prevTask =>
            {
                // A failed or cancelled fetch falls back to the cached value, or default if there
                // is none, so fetch errors do not propagate.
                if (prevTask.IsFaulted || prevTask.IsCanceled)
                {
                    return GetObject<T>(key);
                }
                var res = prevTask.Result;
                // update cache
                InsertObjectAsync<T>(key, res, absoluteExpiration).Wait();
                return res;
            });

            var tasks = new System.Collections.Generic.List<Task<T>>();
            var cts = new System.Threading.CancellationTokenSource();
            tasks.Add(actionTask);

            // create a delay task only if specified
            if (fetchTimeout != null)
            {
                // With a 2s timeout and a 5s fetch, the cached value is returned after 2s, and the
                // fetch still updates the cache later. A cancelled delay yields default, but only
                // after it has lost.
                var timeoutTask = Task.Delay(fetchTimeout.Value, cts.Token).ContinueWith<T>(delayTask =>
                {
                    if (!delayTask.IsCanceled && !delayTask.IsFaulted)
                    {
                        return GetObject<T>(key);
                    }
                    return default(T);
                });
                tasks.Add(timeoutTask);
            }

            // wait for fetch task or delay task
            var wonTask = await Task.WhenAny(tasks);
            if (wonTask == actionTask)
            {
                // Cancelling the delay stops the timeout branch from doing a needless cache read.
                cts.Cancel();
            }

            // return result or empty if flagged
            if (wonTask.IsFaulted || wonTask.IsCanceled)
            {
                result = default(T);
            } else
            {
                result = wonTask.Result;
            }

            return result;
        }
        public IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            // Akavache emits the cached value, if any, and then the fetched one; a null fetch
            // predicate means every call refetches.
            return _cache.GetAndFetchLatest(key, fetchFunc, null, absoluteExpiration);
        }
        public async Task ClearExpired()
        {
            // Vacuum removes entries whose absolute expiration has passed.
            await _cache.Vacuum();
        }
        public async Task<bool> ExistsAsync(string key)
        {
            return (await _cache.GetCreatedAt(key)).HasValue;
        }

        /// <summary>
        /// Synchronous version of GetObjectAsync
        /// </summary>
        private T GetObject<T>(string key)
        {
            var task = GetObjectAsync<T>(key);
            // Blocks the calling thread until the read completes, giving the FetchOrGetObjectAsync
            // continuations a plain value to return.
            task.Wait();

            if (task.IsFaulted || task.IsCanceled)
            {
                return default(T);
            }

            return task.Result.Data;
        }
    }
}
