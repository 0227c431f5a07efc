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
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string ParentActivity { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public string TaskAffinity { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
    }

    // ---- application and activity

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>The running application (Application.Context in Xamarin).</summary>
        public static Context Context => AndroidDevice.Application;
        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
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
            Window = new Window(ContentRoot);
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        internal ActivityState State { get; set; }
        /// <summary>The window's content frame; the content view is its child.</summary>
        public Android.Widget.FrameLayout ContentRoot { get; }
        public Window Window { get; }
        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => State == ActivityState.Destroyed;
        public Application Application => AndroidDevice.Application;
        public override Context ApplicationContext => AndroidDevice.Application;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => ContentRoot.Descendants().FirstOrDefault(v => v.HasFocus);
        public FragmentManager FragmentManager => _appFragments ??= new FragmentManager();
        internal Android.Support.V4.App.FragmentManager Fragments => _fragments ??= new Android.Support.V4.App.FragmentManager(this);

        public virtual string Title
        {
            get => _title ?? (_title = AndroidDevice.LabelOf(GetType()));
            set { _title = value; OnTitleChanged(value); }
        }
        public Java.Lang.ICharSequence TitleFormatted { get => new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        internal virtual void OnTitleChanged(string title) { }

        // lifecycle (called by the device)
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnAttachedToWindow() { }

        internal void PerformCreate(Intent intent)
        {
            Intent = intent;
            State = ActivityState.Created;
            OnCreate(null);
            OnPostCreate(null);
            Fragments.DispatchState(Android.Support.V4.App.FragmentManager.ActivityCreated);
        }
        internal void PerformStart() { OnStart(); State = ActivityState.Started; Fragments.DispatchState(Android.Support.V4.App.FragmentManager.StartedState); }
        internal void PerformRestart() { OnRestart(); PerformStart(); }
        internal void PerformResume() { OnResume(); State = ActivityState.Resumed; Fragments.DispatchState(Android.Support.V4.App.FragmentManager.ResumedState); OnPostResume(); InvalidateOptionsMenu(); }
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
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; SetContentView(view); }
        public View FindViewById(int id) => ContentRoot.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => ContentRoot.FindViewById(id) as T;

        // navigation
        public virtual void Finish() { if (!IsFinishing) { IsFinishing = true; AndroidDevice.FinishActivity(this); } }
        public void FinishAffinity() => AndroidDevice.FinishAll();
        public void FinishAndRemoveTask() => AndroidDevice.FinishAll();
        public bool MoveTaskToBack(bool nonRoot) { AndroidDevice.FinishAll(); return true; }
        public virtual void OnBackPressed()
        {
            if (_fragments != null && _fragments.PopBackStackImmediate()) return;
            Finish();
        }
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);
        public void SetResult(Result resultCode) { }
        public void SetResult(Result resultCode, Intent data) { }
        public void RunOnUiThread(Action action) => MainThread.Run(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => MainThread.Run(action.Run);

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

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    /// <summary>The platform fragment manager (the app uses the support one; this one stays empty).</summary>
    public class FragmentManager : Java.Lang.Object
    {
        public int BackStackEntryCount => 0;
        public IBackStackEntry GetBackStackEntryAt(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public void PopBackStack() { }
        public void PopBackStack(string name, PopBackStackFlags flags) { }
        public void PopBackStack(int id, PopBackStackFlags flags) { }
        public bool PopBackStackImmediate() => false;
        public Fragment FindFragmentByTag(string tag) => null;
        public Fragment FindFragmentById(int id) => null;
        public interface IBackStackEntry { int Id { get; } string Name { get; } }
    }

    public class Fragment : Java.Lang.Object { }

    [Flags]
    public enum PopBackStackFlags { None = 0, Inclusive = 1 }

    // ---- services

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { None = 0, Redelivery = 1, Retry = 2 }

    /// <summary>A service; the device creates it (OnCreate), starts it (OnStartCommand), binds it and stops it.</summary>
    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Application Application => AndroidDevice.Application;
        public override Context ApplicationContext => AndroidDevice.Application;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
        public virtual void OnTaskRemoved(Intent rootIntent) { }
        public void StopSelf() => AndroidDevice.StopService(this);
        public void StopSelf(int startId) => AndroidDevice.StopService(this);
        public bool StopSelfResult(int startId) { AndroidDevice.StopService(this); return true; }
        public void StartForeground(int id, Notification notification) { ForegroundId = id; AndroidDevice.Notify(id, notification); }
        public void StopForeground(bool removeNotification) { if (removeNotification && ForegroundId != 0) AndroidDevice.CancelNotification(ForegroundId); ForegroundId = 0; }
        internal int ForegroundId { get; set; }
    }

    /// <summary>Handles each start intent on a worker thread (OnHandleIntent), then stops.</summary>
    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }
        protected abstract void OnHandleIntent(Intent intent);
        public override IBinder OnBind(Intent intent) => null;
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try { OnHandleIntent(intent); }
                catch (Exception e) { MainThread.ReportError(e); }
                StopSelf();
            });
            return StartCommandResult.NotSticky;
        }
    }

    // ---- alarms and pending intents

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Alarms are kept on the device; the console's `alarms` fires them.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public const long IntervalFifteenMinutes = 900000;
        public const long IntervalHalfHour = 1800000;
        public const long IntervalHour = 3600000;
        public const long IntervalHalfDay = 43200000;
        public const long IntervalDay = 86400000;

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, false);
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, false);
        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, false);
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, false);
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, true);
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => AndroidDevice.SetAlarm(operation, true);
        public void Cancel(PendingIntent operation) => AndroidDevice.CancelAlarm(operation);
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

    public enum PendingIntentKind { Activity, Service, Broadcast }

    /// <summary>An intent to send later: start an activity, a service, or a broadcast.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(PendingIntentKind kind, int requestCode, Intent intent) { Kind = kind; RequestCode = requestCode; Intent = new Intent(intent); }
        public PendingIntentKind Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(PendingIntentKind.Activity, requestCode, intent);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(PendingIntentKind.Service, requestCode, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(PendingIntentKind.Broadcast, requestCode, intent);

        /// <summary>Same kind, request code and intent filter: the same pending intent on Android.</summary>
        public bool Matches(PendingIntent other) => other != null && other.Kind == Kind && other.RequestCode == RequestCode && other.Intent.FilterEquals(Intent);

        public void Send()
        {
            switch (Kind)
            {
                case PendingIntentKind.Activity: AndroidDevice.StartActivity(AndroidDevice.Application, new Intent(Intent).AddFlags(ActivityFlags.NewTask)); break;
                case PendingIntentKind.Service: AndroidDevice.StartService(new Intent(Intent)); break;
                default: AndroidDevice.SendBroadcast(AndroidDevice.Application, new Intent(Intent)); break;
            }
        }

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
        public bool Ongoing { get; internal set; }
        public int SmallIcon { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetOngoing(bool ongoing) { _n.Ongoing = ongoing; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetChannelId(string channelId) => this;
            public Notification Build() => _n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => AndroidDevice.Notify(id, notification);
        public void Notify(string tag, int id, Notification notification) => AndroidDevice.Notify(id, notification);
        public void Cancel(int id) => AndroidDevice.CancelNotification(id);
        public void CancelAll() => AndroidDevice.CancelAllNotifications();
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public string Description { get; set; }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    // ---- dialogs

    /// <summary>A dialog; an AlertDialog shows as a Stubs.Device.DeviceDialog the console answers.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Stubs.Device.DeviceDialog Device;
        public Dialog() { }
        public Dialog(Context context) { }
        public bool IsShowing { get { lock (Stubs.Device.DeviceState.Dialogs) return Device != null && Stubs.Device.DeviceState.Dialogs.Contains(Device); } }
        public virtual void Show()
        {
            if (Device == null) return;
            lock (Stubs.Device.DeviceState.Dialogs) if (!Stubs.Device.DeviceState.Dialogs.Contains(Device)) Stubs.Device.DeviceState.Dialogs.Add(Device);
        }
        public virtual void Dismiss()
        {
            bool was;
            lock (Stubs.Device.DeviceState.Dialogs) was = Device != null && Stubs.Device.DeviceState.Dialogs.Remove(Device);
            if (was || _answering) { _dismissed = true; DismissEvent?.Invoke(this, EventArgs.Empty); }
        }
        public void Cancel() => Dismiss();
        public void Hide() => Dismiss();
        public void SetCancelable(bool flag) { }
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public event EventHandler DismissEvent;
        internal bool _answering, _dismissed;
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog() { }
        public AlertDialog(Context context) { }
        public class Builder : AlertDialogBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context) { }
        }
    }
}

namespace Stubs.Android
{
    using global::Android.App;
    using global::Android.Content;

    /// <summary>The builder behind Android.App.AlertDialog.Builder and the support one.</summary>
    public abstract class AlertDialogBuilder<TBuilder, TDialog> : Java.Lang.Object
        where TBuilder : AlertDialogBuilder<TBuilder, TDialog> where TDialog : Dialog, new()
    {
        string _title, _message, _positive, _negative;
        string[] _items;
        int _checked = -1;
        bool _singleChoice;
        Action<IDialogInterface, int> _itemClick, _positiveClick, _negativeClick;

        protected AlertDialogBuilder(Context context) { Context = context; }
        public Context Context { get; }
        TBuilder This => (TBuilder)this;

        static Action<IDialogInterface, int> Of(EventHandler<DialogClickEventArgs> h) => h == null ? null : (d, w) => h(d, new DialogClickEventArgs(w));
        static Action<IDialogInterface, int> Of(IDialogInterfaceOnClickListener l) => l == null ? null : l.OnClick;

        public TBuilder SetTitle(string title) { _title = title; return This; }
        public TBuilder SetTitle(int titleId) => SetTitle(AppResources.GetString(titleId));
        public TBuilder SetMessage(string message) { _message = message; return This; }
        public TBuilder SetMessage(int messageId) => SetMessage(AppResources.GetString(messageId));
        public TBuilder SetIcon(int iconId) => This;
        public TBuilder SetCancelable(bool cancelable) => This;
        public TBuilder SetView(global::Android.Views.View view) => This;
        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemClick = Of(handler); return This; }
        public TBuilder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(AppResources.GetStringArray(itemsId), handler);
        public TBuilder SetItems(string[] items, IDialogInterfaceOnClickListener listener) { _items = items; _itemClick = Of(listener); return This; }
        public TBuilder SetItems(int itemsId, IDialogInterfaceOnClickListener listener) => SetItems(AppResources.GetStringArray(itemsId), listener);
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { _items = items; _checked = checkedItem; _singleChoice = true; _itemClick = Of(handler); return This; }
        public TBuilder SetSingleChoiceItems(int itemsId, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetSingleChoiceItems(AppResources.GetStringArray(itemsId), checkedItem, handler);
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) { _items = items; _checked = checkedItem; _singleChoice = true; _itemClick = Of(listener); return This; }
        public TBuilder SetSingleChoiceItems(int itemsId, int checkedItem, IDialogInterfaceOnClickListener listener) => SetSingleChoiceItems(AppResources.GetStringArray(itemsId), checkedItem, listener);
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _positive = text; _positiveClick = Of(handler); return This; }
        public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(AppResources.GetString(textId), handler);
        public TBuilder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) { _positive = text; _positiveClick = Of(listener); return This; }
        public TBuilder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton(AppResources.GetString(textId), listener);
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _negative = text; _negativeClick = Of(handler); return This; }
        public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(AppResources.GetString(textId), handler);
        public TBuilder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) { _negative = text; _negativeClick = Of(listener); return This; }
        public TBuilder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton(AppResources.GetString(textId), listener);

        public TDialog Create()
        {
            var dialog = new TDialog();
            var device = new Stubs.Device.DeviceDialog
            {
                Title = _title, Message = _message, Positive = _positive, Negative = _negative,
                Options = _items?.ToList() ?? new List<string>(),
            };
            bool single = _singleChoice;
            var itemClick = _itemClick; var positive = _positiveClick; var negative = _negativeClick;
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
                    else (which == DialogInterface.ButtonPositive ? positive : negative)?.Invoke(dialog, which);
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
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
    }
}
