// Replacement for Akavache's object extension methods (stand-in, see README): objects are kept as
// Newtonsoft JSON in the blob cache.
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public static class BlobCacheExtensions
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            return cache.Insert(key, bytes, absoluteExpiration);
        }

        /// <summary>Fails with KeyNotFoundException for a missing or expired key.</summary>
        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key)
        {
            return cache.Get(key).Select(bytes => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes)));
        }

        /// <summary>
        /// Yields the cached value first when there is one, then fetches (when there is no cached value
        /// or fetchPredicate, given the entry's creation time, says so), stores and yields the fresh value.
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc,
            Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Create<T>(async observer =>
            {
                var created = await cache.GetCreatedAt(key);
                if (created.HasValue)
                {
                    observer.OnNext(await cache.GetObject<T>(key));
                    if (fetchPredicate != null && !fetchPredicate(created.Value))
                    {
                        observer.OnCompleted();
                        return;
                    }
                }
                var fresh = await fetchFunc();
                await cache.InsertObject(key, fresh, absoluteExpiration);
                observer.OnNext(fresh);
                observer.OnCompleted();
            });
        }
    }
}
