/*
 * Stores objects in Akavache's secure blob cache and reads them back by string key. A missing key
 * reads as default(T) instead of throwing.
 */
using System;
using Akavache;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Collections.Generic;

namespace ProducerAccessApp.Core.Persistance
{
	public class SecureCacheStore : ISecureCacheStore
	{

		readonly ISecureBlobCache _cache;

		public SecureCacheStore()
		{
			// Called before BlobCache.Secure is read, so the setup runs before the cache is taken.
			AkavacheSetup.Setup();
			_cache = BlobCache.Secure;
		}
         
		public async Task<T> GetObjectAsync<T>(string key)
		{
			try
			{
				return await _cache.GetObject<T>(key);
			}
			catch (KeyNotFoundException)
			{
				// A stored default value and a missing key look the same to callers.
				return default(T);
			}
		}

		public async Task InsertObjectAsync<T>(string key, T value)
		{
			await _cache.InsertObject(key, value);
		}

		public async Task RemoveObjectAsync(string key)
		{
			await _cache.Invalidate(key);
		}

		public async Task RemoveAllAsync()
		{
			// Flush runs after InvalidateAll, so the removals are written before the task
			// completes.
			await _cache.InvalidateAll();
			await _cache.Flush();
		}

	}
}
