// Replacement for Akavache's BlobCache entry point and cache interfaces (stand-in, see README).
// The caches live as SQLite files in the device's data folder (Stubs.Device.DeviceState.DataDirectory).
using System;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using Akavache.Sqlite3;
using Stubs.Device;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);
        /// <summary>Yields the stored bytes; a missing or expired key fails with KeyNotFoundException.</summary>
        IObservable<byte[]> Get(string key);
        /// <summary>Yields when the entry was stored, or null for a missing or expired key.</summary>
        IObservable<DateTimeOffset?> GetCreatedAt(string key);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Flush();
        /// <summary>Deletes expired entries and compacts the file.</summary>
        IObservable<Unit> Vacuum();
    }

    /// <summary>Marker for the cache that holds secrets (here: a separate, unencrypted SQLite file).</summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }

    public static class BlobCache
    {
        static readonly object _gate = new object();
        static string _openDirectory;
        static SQLitePersistentBlobCache _userAccount, _secure;

        /// <summary>Names the app. The files sit in the app's own data folder, so it only needs to be set.</summary>
        public static string ApplicationName { get; set; }

        public static IBlobCache UserAccount { get { EnsureInitialized(); return _userAccount; } }

        public static ISecureBlobCache Secure { get { EnsureInitialized(); return _secure; } }

        /// <summary>
        /// Opens the cache files in the current data folder; reopens them when the folder changed
        /// since the last call (another device, or a new launch pointed elsewhere).
        /// </summary>
        public static void EnsureInitialized()
        {
            lock (_gate)
            {
                var dir = DeviceState.DataDirectory;
                if (_userAccount != null && _openDirectory == dir) return;
                CloseAll();
                Directory.CreateDirectory(dir);
                _userAccount = new SQLitePersistentBlobCache(Path.Combine(dir, "useraccount.db"));
                _secure = new SQLitePersistentBlobCache(Path.Combine(dir, "secret.db"));
                _openDirectory = dir;
            }
        }

        /// <summary>Closes the cache files; the next use opens them again.</summary>
        public static Task Shutdown()
        {
            lock (_gate) CloseAll();
            return Task.CompletedTask;
        }

        static void CloseAll()
        {
            _userAccount?.Dispose();
            _secure?.Dispose();
            _userAccount = _secure = null;
            _openDirectory = null;
        }
    }
}
