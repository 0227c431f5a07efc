/*
 * Checks CacheStore's two read paths and its expiry against a store rooted in a new temp folder
 * for each test, so no test sees another test's entries. GetOrFetch answers from the cache when it
 * can and fetches otherwise, while FetchOrGet tries the fetch first and falls back to the cache on
 * failure or timeout.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ProducerAccessApp.Core.Persistance;
using Stubs.Device;
using Xunit;

namespace ProducerAccessApp.Tests.Core
{
    public class CacheStoreTests
    {
        private readonly CacheStore _store;

        public CacheStoreTests()
        {
            DeviceState.DataDirectory = Path.Combine(Path.GetTempPath(), "pa-cache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DeviceState.DataDirectory);
            _store = new CacheStore();
        }

        /// <summary>
        /// A fetch that always faults, used to show which paths still answer from the cache.
        /// </summary>
        private static Task<string> Failing() => Task.FromException<string>(new InvalidOperationException("offline"));

        [Fact]
        public async Task GetOrFetch_FetchesWhenNothingCached_ThenAnswersFromCache()
        {
            // A miss is a result with null Data and null CachedTimestamp, not an exception.
            var missing = await _store.GetObjectAsync<string>("key");
            Assert.Null(missing.Data);
            Assert.Null(missing.CachedTimestamp);

            // With nothing cached, a failing fetch sets FetchError instead of throwing.
            var failed = await _store.GetOrFetchObjectAsync("key", Failing);
            Assert.True(failed.FetchError);
            Assert.Null(failed.Data);

            var fetched = await _store.GetOrFetchObjectAsync("key", () => Task.FromResult("fresh"));
            Assert.False(fetched.FromCache);
            Assert.Equal("fresh", fetched.Data);
            await Task.Delay(200); // the cache is written after the fetch completes

            var cached = await _store.GetOrFetchObjectAsync("key", Failing);
            Assert.True(cached.FromCache);
            Assert.Equal("fresh", cached.Data);
        }

        [Fact]
        public async Task FetchOrGet_PrefersTheFetch_AndFallsBackToTheCache()
        {
            // With no cached value, a failing fetch yields null.
            Assert.Null(await _store.FetchOrGetObjectAsync("key", Failing));

            Assert.Equal("first", await _store.FetchOrGetObjectAsync("key", () => Task.FromResult("first")));
            // Each successful fetch overwrites the cached value, so the failing fetch after it
            // falls back to "second".
            Assert.Equal("second", await _store.FetchOrGetObjectAsync("key", () => Task.FromResult("second")));
            Assert.Equal("second", await _store.FetchOrGetObjectAsync("key", Failing));

            // The two-second fetch overruns the 100 ms timeout, so the cached value is returned in
            // place of "late".
            var slow = _store.FetchOrGetObjectAsync("key", async () => { await Task.Delay(2000); return "late"; }, TimeSpan.FromMilliseconds(100));
            Assert.Equal("second", await slow);
        }

        [Fact]
        public async Task ExpiredEntriesReadAsMissing()
        {
            // An entry whose expiry has already passed reads as absent.
            await _store.InsertObjectAsync("key", "old", DateTimeOffset.Now.AddSeconds(-1));
            Assert.False(await _store.ExistsAsync("key"));
            // With no expiry argument the fetched value is stored and found by ExistsAsync at
            // once, with no delay in between.
            Assert.Equal("new", await _store.FetchOrGetObjectAsync<string>("other", () => Task.FromResult("new")));
            Assert.True(await _store.ExistsAsync("other"));
        }
    }
}
