// Stand-in for Android's main looper (Android.OS: Bundle, Binder, SystemClock): one UI
// thread with its own SynchronizationContext runs the app's code, lifecycle and every console command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Stubs.Android
{
    /// <summary>
    /// The app's single UI thread. Post/Send queue work on it; IsMainThread tells whether the caller is on it;
    /// WaitForIdle returns once its queue has been empty (and no HTTP request of the process is in flight)
    /// for a quiet period, or the timeout passed.
    /// </summary>
    public static class MainThread
    {
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static Thread _thread;
        static bool _running;
        static DateTime _lastBusy = DateTime.UtcNow;

        /// <summary>Exceptions the app's code threw on the UI thread (an app crash on Android), oldest first.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static SynchronizationContext Context { get; } = new MainSynchronizationContext();

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        static MainThread()
        {
            HttpWatch.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>Queue an action on the UI thread (Handler.post).</summary>
        public static void Post(Action action)
        {
            lock (_lock) { _queue.Enqueue(action); _lastBusy = DateTime.UtcNow; Monitor.PulseAll(_lock); }
        }

        /// <summary>Run on the UI thread and wait for it (inline when already there); exceptions reach the caller.</summary>
        public static T Send<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                lock (_lock)
                {
                    _queue.Enqueue(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    Monitor.PulseAll(_lock);
                }
                done.Wait();
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public static void Send(Action action) => Send<object>(() => { action(); return null; });

        /// <summary>Run here if on the UI thread, else post (Activity.runOnUiThread).</summary>
        public static void Run(Action action)
        {
            if (IsMainThread) Guard(action); else Post(action);
        }

        /// <summary>
        /// Wait until the app is idle: the UI queue empty and nothing running on it, no HTTP request in flight,
        /// no queued thread-pool work, all for quietMillis in a row.
        /// </summary>
        public static bool WaitForIdle(int quietMillis = 250, int timeoutMillis = 20000)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitForIdle on the UI thread");
            var start = DateTime.UtcNow;
            while ((DateTime.UtcNow - start).TotalMilliseconds < timeoutMillis)
            {
                bool busy;
                lock (_lock)
                {
                    var now = DateTime.UtcNow;
                    busy = _queue.Count > 0 || _running || HttpWatch.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0;
                    if (busy) _lastBusy = now;
                    else if ((now - _lastBusy).TotalMilliseconds >= quietMillis) return true;
                }
                Thread.Sleep(15);
            }
            return false;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (_queue.Count == 0) Monitor.Wait(_lock);
                    next = _queue.Dequeue();
                    _running = true;
                }
                Guard(next);
                lock (_lock) { _running = false; _lastBusy = DateTime.UtcNow; }
            }
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { ReportError(e); }
        }

        /// <summary>Record an exception of the app's code (printed on stderr and by the console).</summary>
        public static void ReportError(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (Errors) Errors.Add(e);
            Console.Error.WriteLine("[main thread] " + e);
        }

        sealed class MainSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => MainThread.Send(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the process's HTTP requests in flight through HttpClient's diagnostic events.</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int _inFlight;
            public static int InFlight => Volatile.Read(ref _inFlight);
            public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _inFlight);
                else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref _inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}

namespace Android.OS
{
    using Stubs.Android;

    public static class SystemClock
    {
        public static long ElapsedRealtime() => Environment.TickCount64;
    }

    public interface IBinder : Java.Lang.IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder { }

    /// <summary>A key/value bag (strings, ints, booleans).</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) PutAll(other); }

        public ICollection<string> KeySet() => new List<string>(_values.Keys);
        public bool IsEmpty => _values.Count == 0;
        public void Remove(string key) => _values.Remove(key);
        public void PutAll(Bundle other) { foreach (var kv in other._values) _values[kv.Key] = kv.Value; }

        T Read<T>(string key, T fallback) => _values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
    }
}
