// Replacement for Akavache's SQLite-backed blob cache (stand-in, see README), on Microsoft.Data.Sqlite.
// One table of key, bytes, created-at and optional expiry; expired entries read as missing.
// Also serves as the "secure" cache: no encryption is done, the secure cache is just another file.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Data.Sqlite;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : ISecureBlobCache
    {
        readonly object _gate = new object();
        SqliteConnection _connection;

        /// <summary>
        /// This constructor takes only the file name, while Akavache's SQLitePersistentBlobCache
        /// also accepts an optional scheduler; here all work goes through Run's task pool scheduler
        /// instead.
        /// </summary>
        public SQLitePersistentBlobCache(string databaseFile)
        {
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = databaseFile,
                Pooling = false
            }.ToString());
            _connection.Open();
            Execute("CREATE TABLE IF NOT EXISTS CacheElement (Key TEXT PRIMARY KEY, Value BLOB NOT NULL, " +
                    "CreatedAt INTEGER NOT NULL, Expiration INTEGER NULL)");
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null) => Run(() =>
        {
            Execute("INSERT OR REPLACE INTO CacheElement (Key, Value, CreatedAt, Expiration) VALUES ($key, $value, $created, $expiration)",
                ("$key", key), ("$value", data), ("$created", DateTimeOffset.UtcNow.UtcTicks),
                ("$expiration", absoluteExpiration.HasValue ? absoluteExpiration.Value.UtcTicks : DBNull.Value));
            return Unit.Default;
        });

        public IObservable<byte[]> Get(string key) => Run(() =>
        {
            var row = Read(key);
            if (row == null) throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
            return row.Value.value;
        });

        public IObservable<DateTimeOffset?> GetCreatedAt(string key) => Run(() =>
        {
            var row = Read(key);
            return row == null ? (DateTimeOffset?)null : new DateTimeOffset(row.Value.created, TimeSpan.Zero);
        });

        public IObservable<Unit> Invalidate(string key) => Run(() =>
        {
            Execute("DELETE FROM CacheElement WHERE Key = $key", ("$key", key));
            return Unit.Default;
        });

        public IObservable<Unit> InvalidateAll() => Run(() =>
        {
            Execute("DELETE FROM CacheElement");
            return Unit.Default;
        });

        /// <summary>Every write is committed at once, so there is nothing left to write.</summary>
        public IObservable<Unit> Flush() => Run(() =>
        {
            lock (_gate) CheckOpen();
            return Unit.Default;
        });

        public IObservable<Unit> Vacuum() => Run(() =>
        {
            Execute("DELETE FROM CacheElement WHERE Expiration IS NOT NULL AND Expiration <= $now", ("$now", DateTimeOffset.UtcNow.UtcTicks));
            Execute("VACUUM");
            return Unit.Default;
        });

        public void Dispose()
        {
            lock (_gate)
            {
                _connection?.Dispose();
                _connection = null;
            }
        }

        (byte[] value, long created)? Read(string key)
        {
            lock (_gate)
            {
                CheckOpen();
                using var cmd = _connection.CreateCommand();
                cmd.CommandText = "SELECT Value, CreatedAt FROM CacheElement WHERE Key = $key AND (Expiration IS NULL OR Expiration > $now)";
                cmd.Parameters.AddWithValue("$key", key);
                cmd.Parameters.AddWithValue("$now", DateTimeOffset.UtcNow.UtcTicks);
                using var reader = cmd.ExecuteReader();
                if (!reader.Read()) return null;
                return ((byte[])reader.GetValue(0), reader.GetInt64(1));
            }
        }

        void Execute(string sql, params (string name, object value)[] parameters)
        {
            lock (_gate)
            {
                CheckOpen();
                using var cmd = _connection.CreateCommand();
                cmd.CommandText = sql;
                foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value);
                cmd.ExecuteNonQuery();
            }
        }

        void CheckOpen()
        {
            if (_connection == null) throw new ObjectDisposedException(nameof(SQLitePersistentBlobCache));
        }

        /// <summary>Runs the work on the task pool, as Akavache does. A caller on a thread with a synchronization
        /// context (the UI thread) gets the result posted back to it, so it never resumes inline.</summary>
        internal static IObservable<T> Run<T>(Func<T> work)
        {
            var result = Observable.Start(work, System.Reactive.Concurrency.TaskPoolScheduler.Default);
            var context = System.Threading.SynchronizationContext.Current;
            return context == null ? result : result.ObserveOn(context);
        }
    }
}
