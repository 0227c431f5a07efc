// Stand-in for Android.App: application, activities (driven by the device's activity stack), the manifest
// attributes, services, alarms, pending intents, notifications and alert dialogs; and Android.Media's
// RingtoneManager. Dialogs are shown as Stubs.Device.DeviceDialog for the console to answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Stubs.Android;

namespace Android.App
{
    // ---- manifest attributes

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    // ---- application and activity

    public class Application : ContextWrapper
    {
        public Application() { }

        /// <summary>The running application (Application.Context in Xamarin).</summary>
        public static Context Context => AndroidDevice.Application;
        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
    }

    internal enum ActivityState { Initialized, Created, Started, Resumed, Destroyed }

    /// <summary>
    /// An activity. The device (Stubs.Android.AndroidDevice) creates it for an intent and calls its
    /// lifecycle; its window holds a content frame (Android.Resource.Id.Content) with the content view.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        string _title;
        Menu _menu;
        bool _menuDirty = true;
        Android.Support.V4.App.FragmentManager _fragments;
        FragmentManager _appFragments;

        public Activity()
        {
            ContentRoot = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        internal ActivityState State { get; set; }
        /// <summary>The window's content frame; the content view is its child.</summary>
        public Android.Widget.FrameLayout ContentRoot { get; }
        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public Application Application => AndroidDevice.Application;
        public override Context ApplicationContext => AndroidDevice.Application;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public FragmentManager FragmentManager => _appFragments ??= new FragmentManager();
        internal Android.Support.V4.App.FragmentManager Fragments => _fragments ??= new Android.Support.V4.App.FragmentManager(this);

        public virtual string Title
        {
            // When the activity's attribute has no Label, the title falls back to the class name,
            // where Android would use the application's label.
            get => _title ?? (_title = AndroidDevice.LabelOf(GetType()));
            set { _title = value; OnTitleChanged(value); }
        }
        internal virtual void OnTitleChanged(string title) { }

        // lifecycle (called by the device)
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        internal void PerformCreate(Intent intent)
        {
            Intent = intent;
            State = ActivityState.Created;
            // savedInstanceState is always null here, because this stub never saves or restores
            // state, so every creation looks like a first launch.
            OnCreate(null);
            OnPostCreate(null);
            Fragments.DispatchState(Android.Support.V4.App.FragmentManager.ActivityCreated);
        }
        internal void PerformStart() { OnStart(); State = ActivityState.Started; Fragments.DispatchState(Android.Support.V4.App.FragmentManager.StartedState); }
        internal void PerformRestart() { OnRestart(); PerformStart(); }
        internal void PerformResume() { OnResume(); State = ActivityState.Resumed; Fragments.DispatchState(Android.Support.V4.App.FragmentManager.ResumedState); InvalidateOptionsMenu(); }
        internal void PerformPause() { Fragments.DispatchState(Android.Support.V4.App.FragmentManager.StartedState); OnPause(); State = ActivityState.Started; }
        internal void PerformStop() { Fragments.DispatchState(Android.Support.V4.App.FragmentManager.ActivityCreated); OnStop(); State = ActivityState.Created; }
        internal void PerformDestroy() { Fragments.DispatchState(0); OnDestroy(); State = ActivityState.Destroyed; }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        // content
        public virtual void SetContentView(int layoutResID)
        {
            ContentRoot.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentRoot, true);
        }
        public virtual void SetContentView(View view)
        {
            ContentRoot.RemoveAllViews();
            ContentRoot.AddView(view);
        }
        public View FindViewById(int id) => ContentRoot.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => ContentRoot.FindViewById(id) as T;

        // navigation
        public virtual void Finish() { if (!IsFinishing) { IsFinishing = true; AndroidDevice.FinishActivity(this); } }
        public void FinishAffinity() => AndroidDevice.FinishAll();
        public virtual void OnBackPressed()
        {
            if (_fragments != null && _fragments.PopBackStackImmediate()) return;
            Finish();
        }
        public void RunOnUiThread(Action action) => MainThread.Run(action);

        // options menu
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void InvalidateOptionsMenu() => _menuDirty = true;

        /// <summary>The options menu as shown: built by the activity and its fragments when invalid.</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (_menuDirty || _menu == null)
                {
                    _menuDirty = false;
                    _menu = new Menu();
                    OnCreateOptionsMenu(_menu);
                    _fragments?.DispatchCreateOptionsMenu(_menu, MenuInflater);
                    OnPrepareOptionsMenu(_menu);
                    _fragments?.DispatchPrepareOptionsMenu(_menu);
                }
                return _menu;
            }
        }

        /// <summary>A menu item was picked: the activity first, then its fragments.</summary>
        public bool DispatchOptionsItemSelected(IMenuItem item)
        {
            if (OnOptionsItemSelected(item)) return true;
            return _fragments?.DispatchOptionsItemSelected(item) == true;
        }
    }

    /// <summary>The platform fragment manager (the app uses the support one; this one stays empty).</summary>
    public class FragmentManager : Java.Lang.Object
    {
        /// <summary>
        /// This manager never holds fragments. The count is always 0, GetBackStackEntryAt throws
        /// for every index, both PopBackStack overloads do nothing and FindFragmentByTag gives
        /// null. Android's platform fragment manager tracks added fragments and their back stack.
        /// </summary>
        public int BackStackEntryCount => 0;
        public IBackStackEntry GetBackStackEntryAt(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public void PopBackStack(string name, PopBackStackFlags flags) { }
        public void PopBackStack(int id, PopBackStackFlags flags) { }
        public Fragment FindFragmentByTag(string tag) => null;
        public interface IBackStackEntry { int Id { get; } string Name { get; } }
    }

    public class Fragment : Java.Lang.Object { }

    [Flags]
    public enum PopBackStackFlags { None = 0, Inclusive = 1 }

    // ---- services

    public enum StartCommandResult { Sticky = 1, NotSticky = 2 }

    [Flags]
    public enum StartCommandFlags { None = 0 }

    /// <summary>A service; the device creates it (OnCreate), starts it (OnStartCommand) and stops it.</summary>
    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Application Application => AndroidDevice.Application;
        public override Context ApplicationContext => AndroidDevice.Application;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        public void StopSelf() => AndroidDevice.StopService(this);
        public void StartForeground(int id, Notification notification) { ForegroundId = id; AndroidDevice.Notify(id, notification); }
        internal int ForegroundId { get; set; }
    }

    // ---- alarms and pending intents

    public enum AlarmType { RtcWakeup = 0, ElapsedRealtimeWakeup = 2 }

    /// <summary>Alarms are kept on the device; the console's `alarms` fires them.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public const long IntervalHour = 3600000;

        /// <summary>
        /// Type and triggerAtMillis are ignored: the alarm only fires when the device's FireAlarms
        /// is called, where Android fires it at the given time.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, false);
        /// <summary>
        /// The interval is ignored too; a repeating alarm fires once on every FireAlarms call
        /// instead of once per interval.
        /// </summary>
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, true);
        public void Cancel(PendingIntent operation) => AndroidDevice.CancelAlarm(operation);
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x08000000 }

    public enum PendingIntentKind { Activity, Service }

    /// <summary>An intent to send later: start an activity or a service.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(PendingIntentKind kind, int requestCode, Intent intent) { Kind = kind; RequestCode = requestCode; Intent = new Intent(intent); }
        public PendingIntentKind Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }

        /// <summary>
        /// Context and flags are ignored, so UpdateCurrent does not refresh the extras of an
        /// existing pending intent. Each call returns a new object, and only Matches treats equal
        /// ones as the same, where Android hands back the one existing token.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(PendingIntentKind.Activity, requestCode, intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(PendingIntentKind.Service, requestCode, intent);

        /// <summary>Same kind, request code and intent filter: the same pending intent on Android.</summary>
        public bool Matches(PendingIntent other) => other != null && other.Kind == Kind && other.RequestCode == RequestCode && other.Intent.FilterEquals(Intent);

        public void Send()
        {
            switch (Kind)
            {
                case PendingIntentKind.Activity: AndroidDevice.StartActivity(AndroidDevice.Application, new Intent(Intent).AddFlags(ActivityFlags.NewTask)); break;
                default: AndroidDevice.StartService(new Intent(Intent)); break;
            }
        }

        /// <summary>
        /// Cancel only removes matching alarms, and the object can still be sent afterwards; on
        /// Android a cancelled pending intent can no longer be sent.
        /// </summary>
        public void Cancel() => AndroidDevice.CancelAlarm(this);
    }

    // ---- notifications

    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public string BigText { get; internal set; }
        public PendingIntent ContentIntent { get; set; }
        public bool AutoCancel { get; internal set; }
        public int SmallIcon { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            /// <summary>
            /// The ongoing flag is dropped: the built notification does not record it, unlike
            /// Android's builder.
            /// </summary>
            public Builder SetOngoing(bool ongoing) => this;
            public Notification Build() => _n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => AndroidDevice.Notify(id, notification);
        public void Cancel(int id) => AndroidDevice.CancelNotification(id);
    }

    // ---- dialogs

    /// <summary>A dialog; an AlertDialog shows as a Stubs.Device.DeviceDialog the console answers.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Stubs.Device.DeviceDialog Device;
        public Dialog() { }
        public virtual void Show()
        {
            // A Dialog not made by the AlertDialog builder has no DeviceDialog and shows nothing
            // in this stub, where Android would show its window.
            if (Device == null) return;
            lock (Stubs.Device.DeviceState.Dialogs) if (!Stubs.Device.DeviceState.Dialogs.Contains(Device)) Stubs.Device.DeviceState.Dialogs.Add(Device);
        }
        public virtual void Dismiss()
        {
            bool was;
            lock (Stubs.Device.DeviceState.Dialogs) was = Device != null && Stubs.Device.DeviceState.Dialogs.Remove(Device);
            if (was || _answering) _dismissed = true;
        }
        public void Cancel() => Dismiss();
        internal bool _answering, _dismissed;
    }
}

namespace Stubs.Android
{
    using global::Android.App;
    using global::Android.Content;

    /// <summary>The builder behind the support library's AlertDialog.Builder.</summary>
    public abstract class AlertDialogBuilder<TBuilder, TDialog> : Java.Lang.Object
        where TBuilder : AlertDialogBuilder<TBuilder, TDialog> where TDialog : Dialog, new()
    {
        string _title, _message;
        string[] _items;
        int _checked = -1;
        bool _singleChoice;
        Action<IDialogInterface, int> _itemClick;

        protected AlertDialogBuilder(Context context) { Context = context; }
        public Context Context { get; }
        TBuilder This => (TBuilder)this;

        static Action<IDialogInterface, int> Of(EventHandler<DialogClickEventArgs> h) => h == null ? null : (d, w) => h(d, new DialogClickEventArgs(w));
        static Action<IDialogInterface, int> Of(IDialogInterfaceOnClickListener l) => l == null ? null : l.OnClick;

        public TBuilder SetTitle(string title) { _title = title; return This; }
        public TBuilder SetTitle(int titleId) => SetTitle(AppResources.GetString(titleId));
        public TBuilder SetMessage(string message) { _message = message; return This; }
        public TBuilder SetMessage(int messageId) => SetMessage(AppResources.GetString(messageId));
        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemClick = Of(handler); return This; }
        public TBuilder SetItems(string[] items, IDialogInterfaceOnClickListener listener) { _items = items; _itemClick = Of(listener); return This; }
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { _items = items; _checked = checkedItem; _singleChoice = true; _itemClick = Of(handler); return This; }
        public TBuilder SetSingleChoiceItems(int itemsId, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(AppResources.GetStringArray(itemsId), checkedItem, handler);
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) { _items = items; _checked = checkedItem; _singleChoice = true; _itemClick = Of(listener); return This; }
        public TBuilder SetSingleChoiceItems(int itemsId, int checkedItem, IDialogInterfaceOnClickListener listener) => SetSingleChoiceItems(AppResources.GetStringArray(itemsId), checkedItem, listener);

        public TDialog Create()
        {
            var dialog = new TDialog();
            var device = new Stubs.Device.DeviceDialog
            {
                Title = _title, Message = _message,
                Options = _items?.ToList() ?? new List<string>(),
            };
            bool single = _singleChoice;
            var itemClick = _itemClick;
            if (single) DialogChecks.Set(device, _checked);
            device.Answered = which => MainThread.Run(() =>
            {
                dialog._answering = true; dialog._dismissed = false;
                try
                {
                    if (which >= 0)
                    {
                        if (single) DialogChecks.Set(device, which);
                        itemClick?.Invoke(dialog, which);
                        // A list without check marks closes on a pick; a single-choice list stays until dismissed.
                        if (single && !dialog._dismissed) dialog.Show();
                    }
                }
                finally { dialog._answering = false; }
            });
            dialog.Device = device;
            return dialog;
        }

        public TDialog Show()
        {
            var dialog = Create();
            dialog.Show();
            return dialog;
        }
    }

    /// <summary>The checked option of single-choice dialogs, for the screen print.</summary>
    public static class DialogChecks
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Stubs.Device.DeviceDialog, object> _checked = new System.Runtime.CompilerServices.ConditionalWeakTable<Stubs.Device.DeviceDialog, object>();
        internal static void Set(Stubs.Device.DeviceDialog d, int index) => _checked.AddOrUpdate(d, index);
        public static int Get(Stubs.Device.DeviceDialog d) => _checked.TryGetValue(d, out var v) ? (int)v : -1;
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static class RingtoneManager
    {
        /// <summary>
        /// The path is the lower-cased enum name, such as notification or alarm. Android's default
        /// URIs for those types use other setting names, and for All it returns null.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
    }
}
