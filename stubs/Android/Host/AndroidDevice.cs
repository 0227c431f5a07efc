// Stand-in for the Android system itself (activity manager, service manager, alarm and notification
// services): the one task's activity stack with its intent flags, the running services, alarms,
// notifications and snackbars, for one app assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Stubs.Android
{
    /// <summary>
    /// The device: knows the app assembly, keeps the activity stack (the top is on screen), services, alarms,
    /// notifications and shown snackbars. Starting and finishing activities and services is asynchronous, as
    /// on Android: it happens on a later turn of the main loop (MainThread).
    /// </summary>
    public static class AndroidDevice
    {
        static readonly List<Activity> _stack = new List<Activity>();
        static readonly Dictionary<Type, Service> _services = new Dictionary<Type, Service>();
        static readonly List<(PendingIntent intent, bool repeating)> _alarms = new List<(PendingIntent, bool)>();
        static readonly List<(int id, Notification n)> _notifications = new List<(int, Notification)>();
        static readonly Dictionary<string, Java.Lang.Object> _systemServices = new Dictionary<string, Java.Lang.Object>();
        static int _startId;

        /// <summary>Raised (on the caller's thread) when Start begins a fresh app process, so other parts of the
        /// stand-in can forget per-process state (setup singleton, IoC container...).</summary>
        public static event Action ProcessStarting;

        public static Assembly AppAssembly { get; private set; }
        public static Application Application { get; private set; } = new Application();
        public static string PackageName { get; private set; } = "app";

        /// <summary>Notifications posted since the console last took them (for the screen print).</summary>
        public static List<Notification> RecentNotifications { get; } = new List<Notification>();
        /// <summary>Snackbar texts shown since the console last took them.</summary>
        public static List<string> RecentSnackbars { get; } = new List<string>();

        /// <summary>The activity stack, bottom first (a copy; read it on the main thread).</summary>
        public static IReadOnlyList<Activity> Activities { get { lock (_stack) return _stack.ToList(); } }
        /// <summary>
        /// When every activity on the stack is finishing, this still returns the topmost finishing
        /// one rather than null, so the screen print sees an activity with IsFinishing set.
        /// </summary>
        public static Activity TopActivity { get { lock (_stack) return _stack.LastOrDefault(a => !a.IsFinishing) ?? _stack.LastOrDefault(); } }
        public static int AlarmCount { get { lock (_alarms) return _alarms.Count; } }
        public static IReadOnlyList<(int id, Notification notification)> Notifications { get { lock (_notifications) return _notifications.ToList(); } }

        /// <summary>
        /// A fresh process of the app: closes what runs, clears alarms, notifications and the screen's dialogs and
        /// messages, sets the data folder and the network/GPS state back, loads the app's resources and makes its
        /// Application. Call it off the main thread.
        /// </summary>
        public static void Start(Assembly appAssembly, string dataFolder)
        {
            MainThread.Send(() =>
            {
                foreach (var a in Activities.Reverse()) DestroyNow(a);
                foreach (var s in _services.Values.ToList()) { try { s.OnDestroy(); } catch (Exception e) { MainThread.ReportError(e); } }
                _services.Clear();
            });
            lock (_alarms) _alarms.Clear();
            lock (_notifications) { _notifications.Clear(); RecentNotifications.Clear(); }
            lock (RecentSnackbars) RecentSnackbars.Clear();
            lock (Stubs.Device.DeviceState.Dialogs) Stubs.Device.DeviceState.Dialogs.Clear();
            lock (Stubs.Device.DeviceState.Messages) Stubs.Device.DeviceState.Messages.Clear();
            lock (MainThread.Errors) MainThread.Errors.Clear();
            Stubs.Device.DeviceState.IsConnected = true;
            Stubs.Device.DeviceState.Position = null;
            Stubs.Device.DeviceState.DataDirectory = dataFolder;
            System.IO.Directory.CreateDirectory(dataFolder);
            Firebase.Iid.FirebaseInstanceId.Instance.Token = null;
            lock (_systemServices) _systemServices.Clear();
            AppAssembly = appAssembly;
            PackageName = appAssembly.GetName().Name.ToLowerInvariant();
            AppResources.Load(appAssembly);
            ProcessStarting?.Invoke();
            MainThread.Send(() =>
            {
                var appType = AppTypes<Application>().FirstOrDefault();
                Application = appType != null ? (Application)Activator.CreateInstance(appType) : new Application();
                Application.OnCreate();
            });
        }

        /// <summary>The app's concrete classes deriving from T.</summary>
        public static IEnumerable<Type> AppTypes<T>() =>
            AppAssembly == null ? Enumerable.Empty<Type>() : AppAssembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);

        /// <summary>The [Activity(MainLauncher = true)] activity of the app.</summary>
        public static Type LauncherActivity => AppTypes<Activity>().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        public static string LabelOf(Type activityType)
        {
            var label = activityType.GetCustomAttribute<ActivityAttribute>()?.Label;
            return label == null ? activityType.Name : AppResources.ResolveText(label);
        }

        internal static Java.Lang.Object GetSystemService(string name, Context context)
        {
            if (name == Context.LayoutInflaterService) return new global::Android.Views.LayoutInflater(context);
            lock (_systemServices)
            {
                if (_systemServices.TryGetValue(name, out var s)) return s;
                // Only the alarm and notification names get a manager here, cached until the next
                // Start. Every other name, such as the connectivity or location service, gives
                // null, while Android returns a manager for each system service it knows.
                s = name switch
                {
                    Context.AlarmService => new AlarmManager(),
                    Context.NotificationService => new NotificationManager(),
                    _ => null,
                };
                if (s != null) _systemServices[name] = s;
                return s;
            }
        }

        // ---- activities

        public static void StartActivity(Context from, Intent intent)
        {
            var copy = new Intent(intent);
            // Resolution runs inside the posted callback, so an intent that no activity handles
            // throws ActivityNotFoundException on a later turn of the main loop, not from
            // StartActivity itself as on Android.
            MainThread.Post(() => DoStartActivity(copy));
        }

        static Type ResolveActivity(Intent intent)
        {
            if (intent.ComponentType != null) return intent.ComponentType;
            // Matching looks at the action alone and takes the first activity type whose intent
            // filter lists it; Android also matches categories and data, and lets the user choose
            // when several activities match.
            var type = AppTypes<Activity>().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            return type ?? throw new ActivityNotFoundException("No Activity found to handle " + intent);
        }

        static void DoStartActivity(Intent intent)
        {
            var type = ResolveActivity(intent);
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var flags = intent.Flags;
            var mode = attr?.LaunchMode ?? LaunchMode.Multiple;
            bool singleTop = flags.HasFlag(ActivityFlags.SingleTop) || mode == LaunchMode.SingleTop;
            var top = TopActivity;
            var toFinish = new List<Activity>();
            var live = Activities.Where(a => !a.IsFinishing).ToList();

            // The device has one task only: NewTask without ClearTask adds to the same stack, and
            // NewTask with ClearTask finishes every live activity in it before the new one is
            // pushed.
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                toFinish.AddRange(live);
            else
            {
                var existing = (flags.HasFlag(ActivityFlags.ClearTop) || mode >= LaunchMode.SingleTask) ? live.LastOrDefault(a => a.GetType() == type) : null;
                if (existing != null)
                {
                    var above = live.Skip(live.IndexOf(existing) + 1).ToList();
                    if (singleTop || mode >= LaunchMode.SingleTask)
                    {
                        foreach (var a in above) { a.IsFinishing = true; DoFinish(a); }
                        Deliver(existing, intent);
                        return;
                    }
                    toFinish.AddRange(above);
                    toFinish.Add(existing);
                }
                else if (singleTop && top != null && top.GetType() == type && !top.IsFinishing)
                {
                    Deliver(top, intent);
                    return;
                }
            }

            if (top != null && top.State == ActivityState.Resumed) top.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            lock (_stack) _stack.Add(activity);
            try
            {
                activity.PerformCreate(intent);
                activity.PerformStart();
                activity.PerformResume();
            }
            catch (Exception e) { MainThread.ReportError(e); }
            foreach (var old in toFinish) { old.IsFinishing = true; DestroyNow(old); }
            if (top != null && !toFinish.Contains(top) && top != activity)
            {
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || top.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) == true)
                { top.IsFinishing = true; DestroyNow(top); }
                else if (top.State == ActivityState.Started) top.PerformStop();
            }
        }

        static void Deliver(Activity activity, Intent intent)
        {
            bool resumed = activity.State == ActivityState.Resumed;
            if (resumed) activity.PerformPause();
            activity.PerformNewIntent(intent);
            if (activity.State == ActivityState.Created) activity.PerformRestart();
            activity.PerformResume();
        }

        internal static void FinishActivity(Activity activity) => MainThread.Post(() => DoFinish(activity));

        internal static void FinishAll()
        {
            var all = Activities;
            foreach (var a in all) a.IsFinishing = true;
            MainThread.Post(() => { foreach (var a in all.Reverse()) DestroyNow(a); });
        }

        static void DoFinish(Activity activity)
        {
            bool wasTop;
            lock (_stack) { if (!_stack.Contains(activity)) return; wasTop = _stack.LastOrDefault(a => !a.IsFinishing || a == activity) == activity; }
            if (activity.State == ActivityState.Resumed) activity.PerformPause();
            lock (_stack) _stack.Remove(activity);
            var next = TopActivity;
            if (wasTop && next != null && !next.IsFinishing)
            {
                if (next.State == ActivityState.Created) next.PerformRestart();
                if (next.State == ActivityState.Started) next.PerformResume();
            }
            DestroyNow(activity);
        }

        static void DestroyNow(Activity a)
        {
            lock (_stack) _stack.Remove(a);
            try
            {
                if (a.State == ActivityState.Resumed) a.PerformPause();
                if (a.State == ActivityState.Started) a.PerformStop();
                if (a.State != ActivityState.Destroyed) a.PerformDestroy();
            }
            catch (Exception e) { MainThread.ReportError(e); }
        }

        // ---- services

        static Type ResolveService(Intent intent) => intent.ComponentType
            ?? AppTypes<Service>().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));

        /// <summary>Create the service if it is not running (OnCreate), then OnStartCommand, on the main loop.</summary>
        public static ComponentName StartService(Intent intent)
        {
            var type = ResolveService(intent);
            if (type == null) return null;
            MainThread.Post(() =>
            {
                var service = EnsureService(type);
                service.OnStartCommand(intent, StartCommandFlags.None, ++_startId);
            });
            return new ComponentName(Application, type);
        }

        /// <summary>A running instance of the service type, created (OnCreate) when there is none. Main thread.</summary>
        public static Service EnsureService(Type type)
        {
            if (_services.TryGetValue(type, out var service)) return service;
            service = (Service)Activator.CreateInstance(type);
            service.BaseContext = Application;
            _services[type] = service;
            service.OnCreate();
            return service;
        }

        internal static void StopService(Service service) => MainThread.Post(() => DestroyService(service));

        static void DestroyService(Service service)
        {
            if (!_services.TryGetValue(service.GetType(), out var s) || s != service) return;
            _services.Remove(service.GetType());
            if (service.ForegroundId != 0) CancelNotification(service.ForegroundId);
            service.OnDestroy();
        }

        // ---- alarms

        internal static void SetAlarm(PendingIntent operation, bool repeating)
        {
            lock (_alarms) { _alarms.RemoveAll(a => a.intent.Matches(operation)); _alarms.Add((operation, repeating)); }
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            lock (_alarms) _alarms.RemoveAll(a => a.intent.Matches(operation));
        }

        /// <summary>Fire every alarm now (one-shot ones are dropped); returns how many fired.</summary>
        public static int FireAlarms()
        {
            List<(PendingIntent intent, bool repeating)> due;
            // No trigger time or interval is kept, so every alarm fires on each call whatever time
            // it was set for. One-shot alarms are dropped; repeating ones stay and fire again on
            // the next call. Android fires each alarm at its own time.
            lock (_alarms) { due = _alarms.ToList(); _alarms.RemoveAll(a => !a.repeating); }
            foreach (var a in due) a.intent.Send();
            return due.Count;
        }

        // ---- notifications and snackbars

        internal static void Notify(int id, Notification n)
        {
            lock (_notifications)
            {
                _notifications.RemoveAll(x => x.id == id);
                _notifications.Add((id, n));
                RecentNotifications.Add(n);
            }
        }

        /// <summary>The notifications posted since the last call.</summary>
        public static List<Notification> TakeRecentNotifications()
        {
            lock (_notifications) { var list = RecentNotifications.ToList(); RecentNotifications.Clear(); return list; }
        }

        internal static void CancelNotification(int id) { lock (_notifications) _notifications.RemoveAll(x => x.id == id); }

        /// <summary>Tap the newest notification that has a content intent: sends it, and removes it when auto-cancel.</summary>
        public static bool OpenNotification()
        {
            (int id, Notification n) last;
            lock (_notifications) last = _notifications.LastOrDefault(x => x.n.ContentIntent != null);
            if (last.n == null) return false;
            if (last.n.AutoCancel) CancelNotification(last.id);
            last.n.ContentIntent.Send();
            return true;
        }

        public static void AddSnackbar(string text) { lock (RecentSnackbars) RecentSnackbars.Add(text); }
    }
}
