// Stand-in for Android's LayoutInflater: reads layout/*.xml from the app's Resources folder and builds the
// view tree.
//
// How elements become views: a short name ("TextView", "LinearLayout", "WebView") is looked up in
// Android.Widget, Android.Views, Android.Webkit, then as any loaded View type of that simple name; a dotted
// name ("android.support.v7.widget.RecyclerView", "ProducerAccessApp.Droid.Views.MvxRecyclerEmptySupportView",
// "MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView") by full name, case-insensitive, across the loaded
// assemblies, or by a class's [Register("java.name")]; android.support.* Java names map to the C# namespaces
// (segments capitalised). The view is made with its (Context, IAttributeSet) constructor, so it reads its
// attributes itself; every attribute stays reachable as `view.Attributes` (local name -> raw value).
// <include layout="@layout/x"/> and a <merge> root are supported.
//
// Hooks for the binding engine (both static, called on the UI thread):
//   LayoutInflater.Factory     : Func<string elementName, Context, IAttributeSet, View>; may make the view
//                                itself (return null to let the inflater make it).
//   LayoutInflater.ViewCreated : Action<View, IAttributeSet>; called for each view made from a layout, after
//                                its children were inflated and before it is added to its parent.
// The engine can as well walk the returned tree (View.Descendants()) and read each view's Attributes.
//
// Framework layouts Android.Resource.Layout.SimpleSpinnerItem, SimpleSpinnerDropDownItem and SimpleListItem1
// are a TextView with id Android.Resource.Id.Text1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Stubs.Android;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Binding-engine hook: may create the view for an element (null: the inflater creates it).</summary>
        public static Func<string, Context, IAttributeSet, View> Factory { get; set; }

        /// <summary>Binding-engine hook: called for every view made from a layout (see the file header).</summary>
        public static Action<View, IAttributeSet> ViewCreated { get; set; }

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var builtIn = FrameworkLayout(resource);
            if (builtIn != null)
            {
                if (root != null && attachToRoot) { root.AddView(builtIn); return root; }
                return builtIn;
            }
            var xml = AppResources.GetXml(resource);
            if (xml.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(xml, root);
                return root;
            }
            var view = CreateView(xml);
            if (view is ViewGroup group) InflateChildren(xml, group);
            ViewCreated?.Invoke(view, view.Attributes);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        void InflateChildren(XElement parentXml, ViewGroup parent)
        {
            foreach (var e in parentXml.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "include":
                        var layout = (string)e.Attribute("layout");
                        int layoutId = AppResources.ResolveId(layout);
                        if (layoutId == 0) throw new InflateException("include: no layout " + layout);
                        var included = Inflate(layoutId, parent, false);
                        var idAttr = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "id");
                        if (idAttr != null) included.Id = AppResources.ResolveId(idAttr.Value);
                        var vis = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "visibility")?.Value;
                        if (vis == "gone") included.Visibility = ViewStates.Gone;
                        parent.AddView(included);
                        continue;
                    case "requestFocus":
                        continue;
                }
                var view = CreateView(e);
                if (view is ViewGroup group) InflateChildren(e, group);
                ViewCreated?.Invoke(view, view.Attributes);
                parent.AddView(view);
            }
        }

        View CreateView(XElement e)
        {
            var name = e.Name.LocalName;
            if (name == "view") name = (string)e.Attribute("class") ?? name;
            if (name == "fragment") throw new InflateException("<fragment> elements are not supported by the stand-in; use a container and a transaction");
            var attrs = XmlAttributeSet.From(e);
            View view = Factory?.Invoke(name, Context, attrs);
            if (view == null)
            {
                var type = FindViewType(name) ?? throw new InflateException($"Binary XML: error inflating class {name} (no such view type)");
                view = Construct(type, attrs);
            }
            if (view.Attributes == null) view.Attributes = attrs;
            return view;
        }

        View Construct(Type type, IAttributeSet attrs)
        {
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { Context, attrs });
                var plain = type.GetConstructor(new[] { typeof(Context) });
                if (plain != null) return (View)plain.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw new InflateException($"Binary XML: error inflating class {type.FullName}: {ex.InnerException.Message}");
            }
            throw new InflateException($"{type.FullName} has no (Context, IAttributeSet) constructor");
        }

        static List<Type> _viewTypes;
        static int _assemblyCount;

        /// <summary>The concrete view types of the loaded assemblies that can hold views (this one and those
        /// referencing it); read again when more assemblies are loaded.</summary>
        static List<Type> ViewTypes()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            lock (_types)
            {
                if (_viewTypes == null || assemblies.Length != _assemblyCount)
                {
                    var host = typeof(View).Assembly;
                    _viewTypes = assemblies.Where(a => !a.IsDynamic && (a == host || a.GetReferencedAssemblies().Any(r => r.Name == host.GetName().Name)))
                        .SelectMany(SafeTypes).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                    _assemblyCount = assemblies.Length;
                }
                return _viewTypes;
            }
        }

        /// <summary>The view type for a layout element name (see the file header), or null.</summary>
        public static Type FindViewType(string name)
        {
            if (_types.TryGetValue(name, out var known)) return known;
            var found = Lookup(name, ViewTypes());
            if (found != null) _types[name] = found;
            return found;
        }

        static Type Lookup(string n, List<Type> views)
        {
            if (!n.Contains('.'))
            {
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                {
                    var t = views.FirstOrDefault(v => v.FullName == ns + n);
                    if (t != null) return t;
                }
                return views.FirstOrDefault(v => string.Equals(v.Name, n, StringComparison.OrdinalIgnoreCase));
            }
            var mapped = n.StartsWith("android.", StringComparison.Ordinal)
                ? string.Join(".", n.Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)))
                : n;
            return views.FirstOrDefault(v => string.Equals(v.FullName, mapped, StringComparison.OrdinalIgnoreCase))
                ?? views.FirstOrDefault(v => string.Equals(v.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name, n, StringComparison.OrdinalIgnoreCase))
                ?? views.FirstOrDefault(v => string.Equals(v.FullName, n, StringComparison.OrdinalIgnoreCase));
        }

        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        View FrameworkLayout(int resource)
        {
            switch (resource)
            {
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                case Android.Resource.Layout.SimpleListItem1:
                    return new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
            }
            return null;
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
