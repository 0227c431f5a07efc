// Stand-in for Android.Content (Context, Intent, dialog interfaces),
// Android.Content.PM.LaunchMode, Android.Net.Uri and Android.Util (IAttributeSet, Log). Starting activities and services goes to the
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
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Context ApplicationContext => AndroidDevice.Application;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual string PackageName => AndroidDevice.PackageName;

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual Java.Lang.Object GetSystemService(string name) => AndroidDevice.GetSystemService(name, this);

        public virtual void StartActivity(Intent intent) => AndroidDevice.StartActivity(this, intent);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual ComponentName StartService(Intent service) => AndroidDevice.StartService(service);

        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Android.Content.Res.TypedArray();
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        public Context BaseContext { get; protected internal set; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearTask = 0x00008000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { }
    }

    /// <summary>An intent: the component type (or an action), flags, categories and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        Bundle _extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Intent other)
        {
            ComponentType = other.ComponentType; Action = other.Action; Flags = other.Flags;
            Categories = new List<string>(other.Categories);
            if (other._extras != null) _extras = new Bundle(other._extras);
        }

        /// <summary>The class the intent is for (stand-in: the .NET type itself).</summary>
        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }
        public IList<string> Categories { get; private set; } = new List<string>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        /// <summary>A copy of the extras, or null when there are none (as on Android).</summary>
        public Bundle Extras => _extras == null || _extras.IsEmpty ? null : new Bundle(_extras);
        Bundle E => _extras ?? (_extras = new Bundle());

        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }

        /// <summary>Android's filterEquals: action, class and categories (not extras).</summary>
        public bool FilterEquals(Intent other) => other != null && Action == other.Action && ComponentType == other.ComponentType && Categories.SequenceEqual(other.Categories);

        public override string ToString() => $"Intent {{ act={Action} cmp={ComponentType?.Name} flg={Flags} }}";
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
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

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _s;
        Uri(string s) { _s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => _s;
    }
}

namespace Android.Util
{
    /// <summary>The attributes of a layout element. Names are the local names without namespace
    /// ("id", "text", "MvxBind"), values are raw ("@string/x", "Text Name").</summary>
    public interface IAttributeSet
    {
        /// <summary>The raw value of the attribute named `name` (the namespace is not compared), or null.</summary>
        string GetAttributeValue(string namespaceUri, string name);
        /// <summary>The id a reference attribute names ("@layout/row"), or defaultValue when it is absent.</summary>
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
    }

    /// <summary>Log: written to stderr when the environment variable ANDROID_LOG is set, else dropped.</summary>
    public static class Log
    {
        static readonly bool _on = Environment.GetEnvironmentVariable("ANDROID_LOG") != null;
        static int Write(string level, string tag, string msg) { if (_on) Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }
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

        public string GetAttributeValue(string namespaceUri, string name) => this[name];
        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue) =>
            this[attribute] is string v ? AppResources.ResolveId(v) : defaultValue;
    }
}
