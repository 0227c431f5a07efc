// Part of the Android stand-in: the device console, how a person and the tests use the app on the stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Stubs.Device;

namespace Stubs.Android
{
    /// <summary>
    /// The phone with one app on it. The constructor starts a fresh app process with its own data folder.
    /// Each command runs on the UI thread, waits until the app is idle, and returns the screen print.
    /// `id` is a view id's resource name (for Option, a menu item's; "home" is the action bar's home button);
    /// rows and dialog options count from 0. Commands aimed at a view that is not there throw
    /// ConsoleCommandException; what the app's own code throws is printed as a "crash:" line.
    /// </summary>
    public class DeviceConsole
    {
        public DeviceConsole(Assembly appAssembly, string dataFolder)
        {
            AndroidDevice.Start(appAssembly, dataFolder);
        }

        public int QuietMillis { get; set; } = 250;
        public int TimeoutMillis { get; set; } = 30000;

        public string Screen() => Do(() => null);

        /// <summary>The launcher icon: starts the MainLauncher activity, or brings the running app to front.</summary>
        public string Launch() => Do(() =>
        {
            if (AndroidDevice.Activities.Any(a => !a.IsFinishing)) return null;
            var type = AndroidDevice.LauncherActivity ?? throw new ConsoleCommandException("the app has no MainLauncher activity");
            var intent = new Intent(AndroidDevice.Application, type).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            return () => AndroidDevice.Application.StartActivity(intent);
        });

        /// <summary>Tap a view (on a disabled one nothing happens). A view without click handlers passes the
        /// tap to the nearest parent that has them.</summary>
        public string Tap(string id) => Do(() =>
        {
            var view = Find(id);
            if (!view.Enabled) return null;
            View target = view;
            while (target != null && !(target.HasOnClickListeners || target is CompoundButton) && target.Parent is View parent) target = parent;
            target ??= view;
            return () => target.PerformClick();
        });

        /// <summary>Tap row n of a list, or pick item n of a spinner.</summary>
        public string Item(string id, int n) => Do(() =>
        {
            var view = Find(id);
            if (!view.Enabled) return null;
            switch (view)
            {
                case AdapterView a: if (n < 0 || n >= a.Count) throw new ConsoleCommandException($"{id} has no row {n} (rows: {a.Count})"); return () => a.PerformItemClick(n);
                case global::Android.Support.V7.Widget.RecyclerView r: if (n < 0 || n >= r.ChildCount) throw new ConsoleCommandException($"{id} has no row {n} (rows: {r.ChildCount})"); return () => r.PerformItemClick(n);
                default: throw new ConsoleCommandException($"{id} is not a list");
            }
        });

        /// <summary>A swipe down on a list (or its refresh layout): the nearest refresh layout around it refreshes.</summary>
        public string Pull(string id) => Do(() =>
        {
            View view = Find(id);
            while (view != null && view is not global::Android.Support.V4.Widget.SwipeRefreshLayout) view = view.Parent as View;
            if (view is not global::Android.Support.V4.Widget.SwipeRefreshLayout layout) throw new ConsoleCommandException($"{id} is in no refresh layout");
            if (!layout.Enabled) return null;
            return layout.Pull;
        });

        /// <summary>Replace a text field's text, as typed.</summary>
        public string Type(string id, string text) => Do(() =>
        {
            if (Find(id) is not TextView field) throw new ConsoleCommandException($"{id} is not a text field");
            if (!field.Enabled) return null;
            return () => field.Text = text ?? "";
        });

        /// <summary>Pick an options-menu item of the top activity ("home": the action bar's home button).</summary>
        public string Option(string id) => Do(() =>
        {
            var activity = Top();
            IMenuItem item;
            if (id == "home") item = new MenuItem(global::Android.Resource.Id.Home);
            else
            {
                var menu = (Menu)activity.OptionsMenu;
                item = menu.Items.FirstOrDefault(i => i.IsVisible && AppResources.GetName(i.ItemId) == id)
                       ?? throw new ConsoleCommandException($"no option {id} (options: {string.Join(", ", menu.Items.Where(i => i.IsVisible).Select(i => AppResources.GetName(i.ItemId)))})");
                if (!item.IsEnabled) return null;
            }
            return () => activity.DispatchOptionsItemSelected(item);
        });

        /// <summary>Pick option n of the top dialog.</summary>
        public string Choose(int n) => Answer(d => n >= 0 && n < d.Options.Count ? n : throw new ConsoleCommandException($"the dialog has no option {n}"));
        /// <summary>The top dialog's positive button.</summary>
        public string Yes() => Answer(d => d.Positive != null ? -1 : throw new ConsoleCommandException("the dialog has no positive button"));
        /// <summary>The top dialog's negative button.</summary>
        public string No() => Answer(d => d.Negative != null ? -2 : throw new ConsoleCommandException("the dialog has no negative button"));

        string Answer(Func<DeviceDialog, int> which) => Do(() =>
        {
            DeviceDialog dialog;
            lock (DeviceState.Dialogs) dialog = DeviceState.Dialogs.LastOrDefault() ?? throw new ConsoleCommandException("no dialog is open");
            int w = which(dialog);
            return () => dialog.Answer(w);
        });

        /// <summary>The back key: closes the top dialog (answered negative, or positive for a lone OK), else an open drawer, else the
        /// activity's OnBackPressed (the fragment back stack first, then finish).</summary>
        public string Back() => Do(() =>
        {
            DeviceDialog dialog;
            lock (DeviceState.Dialogs) dialog = DeviceState.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Negative != null) return () => dialog.Answer(-2);
                if (dialog.Positive != null && dialog.Options.Count == 0) return () => dialog.Answer(-1);
                return () => { lock (DeviceState.Dialogs) DeviceState.Dialogs.Remove(dialog); };
            }
            var activity = AndroidDevice.TopActivity;
            if (activity == null || activity.IsFinishing) return null;
            var drawer = activity.ContentRoot.Descendants().OfType<global::Android.Support.V4.Widget.DrawerLayout>()
                .FirstOrDefault(d => d.Drawers.Any(d.IsDrawerOpen));
            if (drawer != null) return drawer.CloseDrawers;
            return activity.OnBackPressed;
        });

        public string Offline() => Do(() => () => DeviceState.IsConnected = false);
        public string Online() => Do(() => () => DeviceState.IsConnected = true);

        /// <summary>The GPS gets a fix.</summary>
        public string Gps(double latitude, double longitude, double accuracy) =>
            Do(() => () => DeviceState.Position = new DevicePosition { Latitude = latitude, Longitude = longitude, Accuracy = accuracy });

        /// <summary>The GPS loses its fix.</summary>
        public string NoGps() => Do(() => () => DeviceState.Position = null);

        /// <summary>Firebase issues a new token: the app's FirebaseInstanceIdService hears OnTokenRefresh.</summary>
        public string Token(string token) => Do(() => () =>
        {
            Firebase.Iid.FirebaseInstanceId.Instance.Token = token;
            foreach (var t in AndroidDevice.AppTypes<Firebase.Iid.FirebaseInstanceIdService>())
                ((Firebase.Iid.FirebaseInstanceIdService)AndroidDevice.EnsureService(t)).OnTokenRefresh();
        });

        /// <summary>A push message "title|body|key=value|...": the app's FirebaseMessagingService receives it
        /// (empty title and body: a data-only message).</summary>
        public string Push(string message) => Do(() =>
        {
            var parts = (message ?? "").Split('|');
            string title = parts.Length > 0 && parts[0].Length > 0 ? parts[0] : null;
            string body = parts.Length > 1 && parts[1].Length > 0 ? parts[1] : null;
            var data = new Dictionary<string, string>();
            foreach (var kv in parts.Skip(2))
            {
                int eq = kv.IndexOf('=');
                if (eq <= 0) throw new ConsoleCommandException($"push data '{kv}' is not key=value");
                data[kv.Substring(0, eq)] = kv.Substring(eq + 1);
            }
            var remote = new Firebase.Messaging.RemoteMessage(title, body, data);
            return () =>
            {
                foreach (var t in AndroidDevice.AppTypes<Firebase.Messaging.FirebaseMessagingService>())
                    ((Firebase.Messaging.FirebaseMessagingService)AndroidDevice.EnsureService(t)).OnMessageReceived(remote);
            };
        });

        /// <summary>Tap the newest notification (its content intent is sent).</summary>
        public string OpenNotification() => Do(() =>
        {
            if (!AndroidDevice.Notifications.Any(n => n.notification.ContentIntent != null)) throw new ConsoleCommandException("no notification to open");
            return () => AndroidDevice.OpenNotification();
        });

        /// <summary>Time passes: every alarm set goes off.</summary>
        public string Alarms() => Do(() => () => AndroidDevice.FireAlarms());

        /// <summary>The user closes the app: every activity finishes.</summary>
        public string Quit() => Do(() => () => { foreach (var a in AndroidDevice.Activities) if (!a.IsFinishing) { a.FinishAffinity(); break; } });

        /// <summary>Run one command line ("tap login_button", "type email_text a@b.c", "item list 2"...).</summary>
        public string Execute(string line)
        {
            var words = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Screen();
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < args.Length ? args[i] : throw new ConsoleCommandException($"{words[0]}: missing argument");
            int Int(int i) => int.TryParse(Arg(i), out var n) ? n : throw new ConsoleCommandException($"{words[0]}: '{Arg(i)}' is not a number");
            double Num(int i) => double.TryParse(Arg(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : throw new ConsoleCommandException($"{words[0]}: '{Arg(i)}' is not a number");
            switch (words[0].ToLowerInvariant())
            {
                case "screen": return Screen();
                case "launch": return Launch();
                case "tap": return Tap(Arg(0));
                case "item": return Item(Arg(0), Int(1));
                case "pull": return Pull(Arg(0));
                case "type": return Type(Arg(0), rest.Substring(Arg(0).Length).TrimStart());
                case "option": return Option(Arg(0));
                case "choose": return Choose(Int(0));
                case "yes": return Yes();
                case "no": return No();
                case "back": return Back();
                case "offline": return Offline();
                case "online": return Online();
                case "gps": return args.Length == 0 || args[0] == "off" ? NoGps() : Gps(Num(0), Num(1), args.Length > 2 ? Num(2) : 10);
                case "token": return Token(Arg(0));
                case "push": return Push(rest);
                case "open-notification": return OpenNotification();
                case "alarms": return Alarms();
                case "quit": return Quit();
                default: throw new ConsoleCommandException($"unknown command '{words[0]}'. Commands: " + Help);
            }
        }

        public const string Help = "screen, launch, tap <id>, item <id> <n>, pull <id>, type <id> <text>, option <id>, choose <n>, yes, no, back, offline, online, gps <lat> <lon> [accuracy] | gps off, token <t>, push <title>|<body>[|key=value...], open-notification, alarms, quit";

        /// <summary>Read command lines and print the screen after each; `quit` closes the app and ends.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            output.WriteLine(Screen());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try { output.WriteLine(Execute(line)); }
                catch (ConsoleCommandException e) { output.WriteLine("error: " + e.Message); output.WriteLine(); }
                output.Flush();
                if (line.Trim() == "quit") break;
            }
        }

        // ---- plumbing

        /// <summary>Find on the UI thread what to do (throws ConsoleCommandException), run it there as the
        /// app's code (its exceptions are crashes), wait for idle, print the screen.</summary>
        string Do(Func<Action> find)
        {
            var action = MainThread.Send(find);
            if (action != null) MainThread.Post(action);
            bool idle = MainThread.WaitForIdle(QuietMillis, TimeoutMillis);
            var screen = MainThread.Send(ScreenPrinter.Print);
            return idle ? screen : screen + "(the app is still busy)\n";
        }

        static Activity Top()
        {
            var a = AndroidDevice.TopActivity;
            return a != null && !a.IsFinishing ? a : throw new ConsoleCommandException("no activity is on the screen");
        }

        /// <summary>The view with that id name on the screen: a shown one first.</summary>
        static View Find(string id)
        {
            var activity = Top();
            var matches = activity.ContentRoot.Descendants().Where(v => v.Id != -1 && v.Id != 0 && NameMatches(AppResources.GetName(v.Id), id)).ToList();
            if (matches.Count == 0) throw new ConsoleCommandException($"no view '{id}' on the screen");
            return matches.FirstOrDefault(IsOnScreen) ?? throw new ConsoleCommandException($"view '{id}' is not shown");
        }

        static bool NameMatches(string name, string id) => name != null && (name == id || name == "android:" + id);

        static bool IsOnScreen(View v)
        {
            for (var x = v; x != null; x = x.Parent as View)
                if (!ScreenPrinter.Shown(x)) return false;
            return true;
        }
    }

    public class ConsoleCommandException : Exception
    {
        public ConsoleCommandException(string message) : base(message) { }
    }
}
