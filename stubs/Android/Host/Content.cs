// Stand-in for Android.Content (Context, Intent, dialog interfaces, broadcast receivers, service connections),
// Android.Content.PM's enums, Android.Net.Uri and Android.Util. Starting activities and services goes to the
// device (Stubs.Android.AndroidDevice).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Stubs.Android;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string ActivityService = "activity";
        public const string LocationService = "location";
        public const string VibratorService = "vibrator";
        public const string WindowService = "window";

        public virtual Context ApplicationContext => AndroidDevice.Application;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual string PackageName => AndroidDevice.PackageName;
        public virtual Java.IO.File FilesDir => new Java.IO.File(Stubs.Device.DeviceState.DataDirectory);
        public virtual Java.IO.File CacheDir => new Java.IO.File(System.IO.Path.Combine(Stubs.Device.DeviceState.DataDirectory, "cache"));
        public virtual Android.Content.Res.Resources.Theme Theme { get; } = new Android.Content.Res.Resources.Theme();

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public Java.Lang.ICharSequence GetTextFormatted(int resId) => Resources.GetTextFormatted(resId);

        public virtual Java.Lang.Object GetSystemService(string name) => AndroidDevice.GetSystemService(name, this);

        public virtual void StartActivity(Intent intent) => AndroidDevice.StartActivity(this, intent);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
        public virtual ComponentName StartService(Intent service) => AndroidDevice.StartService(service);
        public virtual ComponentName StartForegroundService(Intent service) => AndroidDevice.StartService(service);
        public virtual bool StopService(Intent service) => AndroidDevice.StopService(service);
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => AndroidDevice.BindService(service, conn);
        public virtual void UnbindService(IServiceConnection conn) => AndroidDevice.UnbindService(conn);
        public virtual void SendBroadcast(Intent intent) => AndroidDevice.SendBroadcast(this, intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { AndroidDevice.RegisterReceiver(receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => AndroidDevice.UnregisterReceiver(receiver);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Android.Content.Res.TypedArray();
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new Android.Content.Res.TypedArray();
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
    }

    public enum FileCreationMode { Private = 0, Append = 0x8000 }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; protected internal set; }
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
        TaskOnHome = 0x00004000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context context, Type type) { PackageName = AndroidDevice.PackageName; ClassName = type.FullName; Type = type; }
        public string PackageName { get; }
        public string ClassName { get; }
        public string ShortClassName => ClassName;
        internal Type Type { get; set; }
        public override string ToString() => $"ComponentInfo{{{PackageName}/{ClassName}}}";
    }

    /// <summary>An intent: the component type (or an action), flags, categories, data and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle _extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Intent other)
        {
            ComponentType = other.ComponentType; Action = other.Action; Flags = other.Flags; Data = other.Data;
            Categories = new List<string>(other.Categories);
            if (other._extras != null) _extras = new Bundle(other._extras);
        }

        /// <summary>The class the intent is for (stand-in: the .NET type itself).</summary>
        public Type ComponentType { get; set; }
        public ComponentName Component
        {
            get => ComponentType == null ? null : new ComponentName(null, ComponentType);
            set => ComponentType = value?.Type ?? AndroidDevice.FindType(value?.ClassName);
        }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public IList<string> Categories { get; private set; } = new List<string>();

        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        /// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
        public Bundle Extras => _extras == null || _extras.IsEmpty ? null : new Bundle(_extras);
        Bundle E => _extras ?? (_extras = new Bundle());

        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { E.PutStringArray(name, value); return this; }
        public Intent PutExtras(Bundle extras) { E.PutAll(extras); return this; }
        public Intent ReplaceExtras(Bundle extras) { _extras = extras == null ? null : new Bundle(extras); return this; }
        public void RemoveExtra(string name) => _extras?.Remove(name);
        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;

        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);

        /// <summary>Android's filterEquals: action, data, type, class and categories (not extras).</summary>
        public bool FilterEquals(Intent other) => other != null && Action == other.Action && ComponentType == other.ComponentType
            && Data?.ToString() == other.Data?.ToString() && Type == other.Type && Categories.SequenceEqual(other.Categories);

        public override string ToString() => $"Intent {{ act={Action} cmp={ComponentType?.Name} flg={Flags} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public IList<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    public interface IDialogInterface : Java.Lang.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection : Java.Lang.IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum Bind { None = 0, AutoCreate = 1, DebugUnbind = 2, NotForeground = 4 }

    public interface ISharedPreferences : Java.Lang.IJavaObject
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Java.Lang.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept in memory for the device's life (the stand-in does not write them out).</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, SharedPreferences> _all = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        internal static SharedPreferences Get(string name) { lock (_all) return _all.TryGetValue(name, out var p) ? p : _all[name] = new SharedPreferences(); }
        internal static void Reset() { lock (_all) _all.Clear(); }
        T Read<T>(string key, T def) { lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : def; }
        ISharedPreferencesEditor Put(string key, object v) { lock (_values) _values[key] = v; return this; }
        public string GetString(string key, string defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
        public ISharedPreferencesEditor Remove(string key) { lock (_values) _values.Remove(key); return this; }
        public ISharedPreferencesEditor Clear() { lock (_values) _values.Clear(); return this; }
        public bool Commit() => true;
        public void Apply() { }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        LayoutDirection = 8192, FontScale = 0x40000000,
    }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorPortrait = 7, Locked = 14 }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
    }

    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _s;
        protected Uri(string s) { _s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => _s.Contains(':') ? _s.Substring(0, _s.IndexOf(':')) : null;
        public string GetQueryParameter(string key)
        {
            var u = new System.Uri(_s, UriKind.RelativeOrAbsolute);
            var q = u.IsAbsoluteUri ? u.Query : (_s.Contains('?') ? _s.Substring(_s.IndexOf('?')) : "");
            foreach (var part in q.TrimStart('?').Split('&'))
            {
                var kv = part.Split('=', 2);
                if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return null;
        }
        public override string ToString() => _s;
    }
}

namespace Android.Util
{
    /// <summary>The attributes of a layout element. Names are the local names without namespace
    /// ("id", "text", "MvxBind"), values are raw ("@string/x", "Text Name").</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        /// <summary>The raw value of the attribute named `name` (the namespace is not compared), or null.</summary>
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>Log: written to stderr when the environment variable ANDROID_LOG is set, else dropped.</summary>
    public static class Log
    {
        static readonly bool _on = Environment.GetEnvironmentVariable("ANDROID_LOG") != null;
        static int Write(string level, string tag, string msg) { if (_on) Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
}

namespace Stubs.Android
{
    /// <summary>The attributes of one layout element (see IAttributeSet).</summary>
    public sealed class XmlAttributeSet : global::Android.Util.IAttributeSet
    {
        readonly List<KeyValuePair<string, string>> _list = new List<KeyValuePair<string, string>>();

        public XmlAttributeSet(IEnumerable<KeyValuePair<string, string>> values) { _list.AddRange(values); }

        public static XmlAttributeSet From(System.Xml.Linq.XElement e) =>
            new XmlAttributeSet(e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new KeyValuePair<string, string>(a.Name.LocalName, a.Value)));

        /// <summary>The raw value of the attribute, or null.</summary>
        public string this[string name] => _list.FirstOrDefault(kv => kv.Key == name).Value;
        public IReadOnlyList<KeyValuePair<string, string>> All => _list;

        public int AttributeCount => _list.Count;
        public string GetAttributeName(int index) => _list[index].Key;
        public string GetAttributeValue(int index) => _list[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) => this[name];
        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var v = this[attribute];
            return v == null ? defaultValue : AppResources.ResolveId(v);
        }
        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) =>
            bool.TryParse(this[attribute], out var b) ? b : defaultValue;
        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) =>
            int.TryParse(this[attribute], out var i) ? i : defaultValue;
    }
}
