// Part of the Android stand-in: the device console's screen print (plain text, one line per thing shown).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using Stubs.Device;

namespace Stubs.Android
{
    /// <summary>
    /// Prints what the screen shows: the top activity's type and title, its options menu, each shown view
    /// (id name, kind, text or state), list rows, drawers, a refresh running, the web view's page, open
    /// dialogs, and the snackbars, toasts, notifications and crashes since the last print. Run it on the main
    /// thread.
    /// </summary>
    public static class ScreenPrinter
    {
        static int _errorsShown;

        public static string Print()
        {
            var sb = new StringBuilder();
            var activity = AndroidDevice.TopActivity;
            if (activity == null || activity.IsFinishing) sb.AppendLine("== (no activity: the app is closed)");
            else
            {
                var title = activity is global::Android.Support.V7.App.AppCompatActivity compat ? compat.SupportActionBar.Title : activity.Title;
                sb.AppendLine($"== {activity.GetType().Name} \"{Flat(title)}\"");
                var options = new List<string>();
                var menu = activity.OptionsMenu as Menu;
                foreach (var item in menu?.Items ?? new List<IMenuItem>())
                    if (item.IsVisible) options.Add($"[{Name(item.ItemId) ?? "?"}] {Flat(item.Title)}{(item.IsEnabled ? "" : " (disabled)")}");
                if (options.Count > 0) sb.AppendLine("  options: " + string.Join(", ", options));
                foreach (var child in activity.ContentRoot.Children) View(sb, child, 1);
            }
            lock (DeviceState.Dialogs)
                foreach (var d in DeviceState.Dialogs)
                {
                    sb.AppendLine($"dialog \"{Flat(d.Title)}\"{(string.IsNullOrEmpty(d.Message) ? "" : ": " + Flat(d.Message))}");
                    int check = DialogChecks.Get(d);
                    for (int i = 0; i < d.Options.Count; i++) sb.AppendLine($"  [{i}] {Flat(d.Options[i])}{(i == check ? " *" : "")}");
                    var buttons = new List<string>();
                    if (d.Positive != null) buttons.Add("yes: " + d.Positive);
                    if (d.Negative != null) buttons.Add("no: " + d.Negative);
                    if (buttons.Count > 0) sb.AppendLine("  " + string.Join("  ", buttons));
                }
            lock (AndroidDevice.RecentSnackbars) { foreach (var s in AndroidDevice.RecentSnackbars) sb.AppendLine("snackbar: " + Flat(s)); AndroidDevice.RecentSnackbars.Clear(); }
            lock (DeviceState.Messages) { foreach (var m in DeviceState.Messages) sb.AppendLine("toast: " + Flat(m)); DeviceState.Messages.Clear(); }
            foreach (var n in AndroidDevice.TakeRecentNotifications()) sb.AppendLine($"notification: {Flat(n.ContentTitle)} | {Flat(n.ContentText)}");
            if (AndroidDevice.AlarmCount > 0) sb.AppendLine($"alarms set: {AndroidDevice.AlarmCount}");
            lock (MainThread.Errors)
            {
                if (_errorsShown > MainThread.Errors.Count) _errorsShown = 0;
                foreach (var e in MainThread.Errors.Skip(_errorsShown)) sb.AppendLine($"crash: {e.GetType().Name}: {Flat(e.Message)}");
                _errorsShown = MainThread.Errors.Count;
            }
            return sb.ToString();
        }

        /// <summary>Shown: visible and not faded out.</summary>
        public static bool Shown(View v) => v.Visibility == ViewStates.Visible && v.Alpha > 0;

        static string Name(int id) => id == -1 || id == 0 ? null : AppResources.GetName(id);
        static string Label(View v) => Name(v.Id) ?? "-";
        static string Flat(string s) => (s ?? "").Replace("\r", "").Replace("\n", " / ").Trim();
        static string Off(View v) => v.Enabled ? "" : " (disabled)";
        static void Line(StringBuilder sb, int indent, string text) => sb.Append(' ', indent * 2).AppendLine(text);

        static void View(StringBuilder sb, View v, int indent)
        {
            if (!Shown(v)) return;
            switch (v)
            {
                case global::Android.Webkit.WebView w:
                    Line(sb, indent, $"{Label(w)} [web]: {w.Url} \"{Flat(w.Title)}\"");
                    if (!string.IsNullOrEmpty(w.PageText)) Line(sb, indent + 1, w.PageText.Length > 300 ? w.PageText.Substring(0, 300) + "..." : w.PageText);
                    return;
                case AbsSpinner s:
                    Line(sb, indent, $"{Label(s)} [spinner]: {(s.SelectedView != null ? Row(s.SelectedView) : "(none)")}{Off(s)}");
                    for (int i = 0; i < s.ChildCount; i++) Line(sb, indent + 1, $"[{i}] {Row(s.GetChildAt(i))}{(i == s.SelectedItemPosition ? " *" : "")}");
                    return;
                case AdapterView a:
                    Rows(sb, a, a.Children, indent);
                    return;
                case global::Android.Support.V7.Widget.RecyclerView r:
                    Rows(sb, r, r.Children, indent);
                    return;
                case global::Android.Support.V4.Widget.DrawerLayout d:
                    foreach (var c in d.Children.Where(c => global::Android.Support.V4.Widget.DrawerLayout.DrawerGravity(c) == 0)) View(sb, c, indent);
                    foreach (var drawer in d.Drawers)
                    {
                        if (!Shown(drawer)) continue;
                        Line(sb, indent, $"drawer {Label(drawer)} ({(d.IsDrawerOpen(drawer) ? "open" : "closed")}):");
                        if (drawer is ViewGroup dg) foreach (var c in dg.Children) View(sb, c, indent + 1); else View(sb, drawer, indent + 1);
                    }
                    return;
                case global::Android.Support.V4.Widget.SwipeRefreshLayout r when r.Refreshing:
                    Line(sb, indent, $"{Label(r)} [refreshing]");
                    foreach (var c in r.Children) View(sb, c, indent + 1);
                    return;
                case ViewGroup g:
                    if (g.HasOnClickListeners && Name(g.Id) != null) { Line(sb, indent, $"{Label(g)} [tap]:{Off(g)}"); indent++; }
                    foreach (var c in g.Children) View(sb, c, indent);
                    return;
                case CompoundButton c:
                    Line(sb, indent, $"{Label(c)} [{(c.Checked ? "x" : " ")}]: {Flat(c.Text)}{Off(c)}");
                    return;
                case EditText e:
                    var extra = string.IsNullOrEmpty(e.Text) && !string.IsNullOrEmpty(e.Hint) ? $" (hint: {Flat(e.Hint)})" : "";
                    if (!string.IsNullOrEmpty(e.Error)) extra += $" (error: {Flat(e.Error)})";
                    Line(sb, indent, $"{Label(e)} [edit]: {Flat(e.Text)}{extra}{Off(e)}");
                    return;
                case Button b:
                    Line(sb, indent, $"{Label(b)} [button]: {Flat(b.Text)}{Off(b)}");
                    return;
                case TextView t:
                    if (!string.IsNullOrEmpty(t.Text) || !string.IsNullOrEmpty(t.Error))
                        Line(sb, indent, $"{Label(t)}: {Flat(t.Text)}{(string.IsNullOrEmpty(t.Error) ? "" : $" (error: {Flat(t.Error)})")}{(t.HasOnClickListeners ? " [tap]" : "")}");
                    return;
                case ImageView i:
                    if (Name(i.Id) != null && (i.ImageResource != 0 || i.HasOnClickListeners))
                        Line(sb, indent, $"{Label(i)} [image{(i.ImageResource != 0 ? " " + AppResources.GetName(i.ImageResource) : "")}{(i.ColorFilter is global::Android.Graphics.Color col ? " tint " + col : "")}]{(i.HasOnClickListeners ? " [tap]" : "")}");
                    return;
            }
        }

        static void Rows(StringBuilder sb, View list, IReadOnlyList<View> rows, int indent)
        {
            Line(sb, indent, $"{Label(list)} [list: {rows.Count(Shown)}]{Off(list)}");
            for (int i = 0; i < rows.Count; i++)
                if (Shown(rows[i])) Line(sb, indent + 1, $"[{i}] {Row(rows[i])}");
        }

        /// <summary>A row in one line: its shown texts, check states and images, joined by " | ".</summary>
        static string Row(View row)
        {
            var parts = new List<string>();
            void Walk(View v)
            {
                if (!Shown(v)) return;
                switch (v)
                {
                    case CompoundButton c: parts.Add($"[{(c.Checked ? "x" : " ")}] {Flat(c.Text)}".TrimEnd()); return;
                    case TextView t: if (!string.IsNullOrEmpty(t.Text)) parts.Add(Flat(t.Text)); return;
                    case ImageView i: if (i.ImageResource != 0) parts.Add($"({AppResources.GetName(i.ImageResource)})"); return;
                    case ViewGroup g: foreach (var c in g.Children) Walk(c); return;
                }
            }
            Walk(row);
            return string.Join(" | ", parts);
        }
    }
}
