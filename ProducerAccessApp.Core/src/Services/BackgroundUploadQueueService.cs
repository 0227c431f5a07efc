/*
 * Persists work that must reach the server later and uploads it when asked. AddItemAsync writes
 * the item under a fresh key, appends a type-name and key record to the queue list, then publishes
 * StartBackgroundUploadMessage for whatever listens. TryUploadItemsAsync walks the queue, uploads
 * call-ins and removes what succeeded. Both methods change the queue entry only while holding
 * _queueLock.
 */
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using ProducerAccessApp.Core.Messages;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.Services.ModuleTracking;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Messages;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{
    /// <summary>
    /// Keeps each item in the cache under its own key and the list of keys in one queue entry; one
    /// lock guards the queue, since the cache cannot take and remove an entry atomically.
    /// </summary>
    public class BackgroundUploadQueueService : IBackgroundUploadQueueService
    {
        private const string _queueCacheKey = "com.cyleria.MemberAccessApp.BackgroundUploadQueueService.Queue";
        private const string _itemCacheKeyFormat = "com.cyleria.MemberAccessApp.BackgroundUploadQueueService.Item_{0}";

        private readonly ICacheStore _cacheStore;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// A count of one makes it a mutex usable with await. An add during an upload pass waits,
        /// so neither rewrite of the queue entry overwrites the other.
        /// </summary>
        private readonly SemaphoreSlim _queueLock = new SemaphoreSlim(1, 1);

        public BackgroundUploadQueueService(ICacheStore cacheStore, IMvxMessenger messenger)
        {
            _cacheStore = cacheStore;
            _messenger = messenger;
        }

        public async Task AddItemAsync<T>(T item)
        {
            await _queueLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // A new Guid per call keeps items apart, even when the same object is queued
                // twice.
                var key = string.Format(_itemCacheKeyFormat, Guid.NewGuid());
                // The item is stored before its record, so the queue never names a key that was
                // not yet written.
                await _cacheStore.InsertObjectAsync(key, item).ConfigureAwait(false);
                var queue = await GetQueueAsync().ConfigureAwait(false);
                // The full type name lets the upload pass pick the type to read back. T is the
                // static type, so a value passed as a base type is recorded under that base.
                queue.Add(new BackgroundUploadItem { TypeName = typeof(T).FullName, PersistanceKey = key });
                await _cacheStore.InsertObjectAsync(_queueCacheKey, queue).ConfigureAwait(false);
            }
            finally
            {
                _queueLock.Release();
            }

            // Outside the lock, so whatever the message starts does not run while this method
            // still holds it.
            await StartBackgroundUpload().ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads each queued call-in and drops what went up; what failed stays queued. Returns
        /// whether the queue is now empty.
        /// </summary>
        public async Task<bool> TryUploadItemsAsync()
        {
            // Resolved here, not in the constructor: CallInService needs this service too.
            var callInService = Mvx.Resolve<ICallInService>();

            // Held for the whole pass, network uploads included, so adds wait until the pass ends.
            await _queueLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var queue = await GetQueueAsync().ConfigureAwait(false);
                // Iterates a copy, because matching records are removed from the list inside the
                // loop.
                foreach (var item in queue.ToArray())
                {
                    // Only call-ins are handled. Records of any other type stay queued, so the
                    // method then returns false.
                    if (item.TypeName != typeof(StoredProducerCallIn).FullName)
                        continue;

                    // Data is null when the cache has nothing under the key; such a record is
                    // dropped below without an upload.
                    var stored = (await _cacheStore.GetObjectAsync<StoredProducerCallIn>(item.PersistanceKey).ConfigureAwait(false)).Data;
                    // A failed upload keeps the record and its entry for a later pass, and the
                    // loop moves on.
                    if (stored != null && !await callInService.TryUploadCallIn(stored.ProducerId, stored.CallIn).ConfigureAwait(false))
                        continue;

                    queue.Remove(item);
                    // The queue is rewritten after each success rather than once at the end, so a
                    // pass cut short by an exception keeps the removals already made.
                    await _cacheStore.InsertObjectAsync(_queueCacheKey, queue).ConfigureAwait(false);
                    await _cacheStore.RemoveObjectAsync(item.PersistanceKey).ConfigureAwait(false);
                    // Only a real upload is announced; dropping an empty record publishes nothing.
                    if (stored != null)
                        _messenger.Publish(new CallInUploadedMessage(this, null));
                }
                // For example, three call-ins with the second failing leave one record and return
                // false.
                return queue.Count == 0;
            }
            finally
            {
                _queueLock.Release();
            }
        }

        public Task StartBackgroundUpload()
        {
            // Only publishes the message. No upload runs here, and the returned task is already
            // complete.
            _messenger.Publish(new StartBackgroundUploadMessage(this));
            return Task.CompletedTask;
        }

        private async Task<List<BackgroundUploadItem>> GetQueueAsync()
        {
            // A missing queue entry reads as an empty list, so the first add starts a new queue.
            return (await _cacheStore.GetObjectAsync<List<BackgroundUploadItem>>(_queueCacheKey).ConfigureAwait(false)).Data
                ?? new List<BackgroundUploadItem>();
        }
    }
}
