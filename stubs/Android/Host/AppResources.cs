// Stand-in for Android's resource system: ids come from the app's generated `Resource` class (and the
// framework's `Android.Resource`), values and layouts from the `Resources` folder next to the app assembly
// (values/*.xml, layout/*.xml, menu/*.xml), as aapt would have packed them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Stubs.Android
{
    /// <summary>
    /// The app's resources. Load(appAssembly) reflects over `&lt;RootNamespace&gt;.Resource`'s nested classes
    /// (Layout, Id, String, Array, Menu, Drawable, Color, Animation...) to map id &lt;-&gt; (type, name) and reads
    /// the values, layouts and menus from `Resources/` beside the assembly (or the folder given).
    /// Framework ids (`Android.Resource`) are named "android:snake_name".
    /// </summary>
    public static class AppResources
    {
        static readonly Dictionary<int, (string type, string name)> _byId = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string, string), int> _ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<(string, string), string> _values = new Dictionary<(string, string), string>();
        static readonly Dictionary<string, string[]> _arrays = new Dictionary<string, string[]>();
        static readonly Dictionary<(string, string), string> _files = new Dictionary<(string, string), string>();
        static readonly Dictionary<string, XElement> _xmlCache = new Dictionary<string, XElement>();
        static int _nextId = 0x7f7f0000;

        public static Assembly AppAssembly { get; private set; }
        public static string Folder { get; private set; }

        static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Animator"] = "animator", ["Array"] = "array", ["Attribute"] = "attr", ["Boolean"] = "bool",
            ["Color"] = "color", ["Dimension"] = "dimen", ["Drawable"] = "drawable", ["Id"] = "id", ["Integer"] = "integer",
            ["Layout"] = "layout", ["Menu"] = "menu", ["Mipmap"] = "mipmap", ["String"] = "string", ["Style"] = "style",
            ["Xml"] = "xml", ["Raw"] = "raw", ["Plurals"] = "plurals", ["Font"] = "font", ["Interpolator"] = "interpolator",
        };

        static AppResources() => Clear();

        static void Clear()
        {
            _byId.Clear(); _ids.Clear(); _values.Clear(); _arrays.Clear(); _files.Clear(); _xmlCache.Clear();
            AddIds(typeof(global::Android.Resource), true);
            _values[("integer", "android:config_short_anim_time")] = "200";
        }

        /// <summary>Load the app's ids and resources; folder defaults to `Resources` next to the assembly.</summary>
        public static void Load(Assembly appAssembly, string folder = null)
        {
            lock (_byId)
            {
                Clear();
                AppAssembly = appAssembly;
                var resourceClass = appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null)
                                    ?? appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null);
                if (resourceClass != null) AddIds(resourceClass, false);
                Folder = folder ?? Path.Combine(Path.GetDirectoryName(appAssembly.Location) ?? ".", "Resources");
                if (Directory.Exists(Folder)) ReadFolder(Folder);
            }
        }

        static void AddIds(Type resourceClass, bool framework)
        {
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                if (!TypeNames.TryGetValue(nested.Name, out var type)) continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var name = framework ? "android:" + Snake(f.Name) : f.Name;
                    var id = (int)f.GetValue(null);
                    if (type != "attr" && type != "style") _byId[id] = (type, name);
                    _ids[(type, name)] = id;
                }
            }
        }

        static string Snake(string pascal)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < pascal.Length; i++)
            {
                char c = pascal[i];
                if (char.IsUpper(c) && i > 0) sb.Append('_');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        static void ReadFolder(string folder)
        {
            foreach (var dir in Directory.GetDirectories(folder))
            {
                var kind = Path.GetFileName(dir);
                if (kind == "values")
                {
                    foreach (var file in Directory.GetFiles(dir, "*.xml")) ReadValues(XElement.Load(file));
                    continue;
                }
                if (kind.Contains('-')) continue; // qualified folders (values-v21, drawable-hdpi...) are not read
                foreach (var file in Directory.GetFiles(dir))
                    _files[(kind, Path.GetFileNameWithoutExtension(file).ToLowerInvariant())] = file;
            }
        }

        static void ReadValues(XElement root)
        {
            foreach (var e in root.Elements())
            {
                var name = (string)e.Attribute("name");
                if (name == null) continue;
                switch (e.Name.LocalName)
                {
                    case "string-array":
                    case "integer-array":
                    case "array":
                        _arrays[name] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                        break;
                    case "string":
                        _values[("string", name)] = Unescape(InnerText(e));
                        break;
                    case "item":
                        _values[((string)e.Attribute("type") ?? "string", name)] = e.Value.Trim();
                        break;
                    default:
                        _values[(e.Name.LocalName, name)] = e.Value.Trim();
                        break;
                }
            }
        }

        static string InnerText(XElement e) => string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n is XElement x ? InnerText(x) : ""));

        /// <summary>Android's string escapes: surrounding quotes, \' \" \n \t \\ and collapsed white space.</summary>
        static string Unescape(string s)
        {
            s = s ?? "";
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            else s = System.Text.RegularExpressions.Regex.Replace(s.Trim(), @"\s+", " ");
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        // ---- ids and names

        /// <summary>The resource name of an id ("login_button", "android:text1"), or null.</summary>
        public static string GetName(int id) { lock (_byId) return _byId.TryGetValue(id, out var v) ? v.name : null; }

        public static string GetTypeName(int id) { lock (_byId) return _byId.TryGetValue(id, out var v) ? v.type : null; }

        /// <summary>The id of a named resource ("id", "login_button"); 0 if there is none.</summary>
        public static int GetId(string type, string name)
        {
            lock (_byId)
            {
                if (_ids.TryGetValue((type, name), out var id)) return id;
                var found = _ids.FirstOrDefault(kv => kv.Key.Item1 == type && string.Equals(kv.Key.Item2, name, StringComparison.OrdinalIgnoreCase));
                if (found.Value != 0) return found.Value;
                if (name.StartsWith("android:"))
                {
                    var flat = name.Replace("_", "");
                    found = _ids.FirstOrDefault(kv => kv.Key.Item1 == type && string.Equals(kv.Key.Item2.Replace("_", ""), flat, StringComparison.OrdinalIgnoreCase));
                    return found.Value;
                }
                return 0;
            }
        }

        /// <summary>The id for "@+id/name": the generated one, or a new one when the Resource class lacks it.</summary>
        public static int GetOrAddId(string name)
        {
            int id = GetId("id", name);
            if (id != 0) return id;
            lock (_byId)
            {
                id = _nextId++;
                _byId[id] = ("id", name);
                _ids[("id", name)] = id;
                return id;
            }
        }

        /// <summary>"@string/x", "@+id/x", "@android:id/x" -> (type, name) with "android:" kept in the name.</summary>
        public static bool TryParseReference(string value, out string type, out string name)
        {
            type = name = null;
            if (string.IsNullOrEmpty(value) || (value[0] != '@' && value[0] != '?')) return false;
            var body = value.Substring(1).TrimStart('+');
            var prefix = "";
            if (body.StartsWith("android:")) { prefix = "android:"; body = body.Substring(8); }
            int slash = body.IndexOf('/');
            if (slash < 0) return false;
            type = body.Substring(0, slash);
            name = prefix + body.Substring(slash + 1);
            return true;
        }

        /// <summary>The id a reference attribute names (0 for literals).</summary>
        public static int ResolveId(string value)
        {
            if (!TryParseReference(value, out var type, out var name)) return 0;
            return type == "id" && !name.StartsWith("android:") ? GetOrAddId(name) : GetId(type, name);
        }

        /// <summary>An attribute's text: "@string/x" looked up, a literal unescaped.</summary>
        public static string ResolveText(string value)
        {
            if (value == null) return null;
            if (TryParseReference(value, out var type, out var name))
                return Value(type, name) ?? value;
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        static string Value(string type, string name)
        {
            lock (_byId)
            {
                if (!_values.TryGetValue((type, name), out var v)) return null;
                return v.StartsWith("@") && TryParseReference(v, out var t2, out var n2) ? Value(t2, n2) : v;
            }
        }

        /// <summary>
        /// The expected type is ignored and the id is looked up only by name, so GetString on a
        /// layout id finds any string that shares the layout's name. Android throws
        /// NotFoundException for an id of the wrong type.
        /// </summary>
        static string NameOf(int id, string expectedType)
        {
            lock (_byId)
            {
                if (!_byId.TryGetValue(id, out var v)) throw new global::Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
                return v.name;
            }
        }

        // ---- values

        public static string GetString(int id)
        {
            var name = NameOf(id, "string");
            return Value("string", name) ?? throw new global::Android.Content.Res.Resources.NotFoundException("String resource " + name);
        }

        public static string[] GetStringArray(int id)
        {
            var name = NameOf(id, "array");
            lock (_byId)
                if (_arrays.TryGetValue(name, out var items)) return items.Select(ResolveText).ToArray();
            throw new global::Android.Content.Res.Resources.NotFoundException("Array resource " + name);
        }

        /// <summary>A colour as ARGB; "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB" or a reference to another colour.</summary>
        public static int GetColor(int id)
        {
            var name = NameOf(id, "color");
            var v = Value("color", name) ?? throw new global::Android.Content.Res.Resources.NotFoundException("Color resource " + name);
            return ParseColor(v);
        }

        public static int ParseColor(string v)
        {
            var hex = v.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            return unchecked((int)Convert.ToUInt32(hex, 16));
        }

        public static int GetInteger(int id)
        {
            var name = NameOf(id, "integer");
            return int.Parse(Value("integer", name) ?? throw new global::Android.Content.Res.Resources.NotFoundException("Integer resource " + name));
        }

        // ---- files

        /// <summary>The root element of a layout, menu or other XML resource file.</summary>
        public static XElement GetXml(int id)
        {
            string type, name;
            lock (_byId)
            {
                if (!_byId.TryGetValue(id, out var v)) throw new global::Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
                (type, name) = v;
            }
            return GetXml(type, name) ?? throw new global::Android.Content.Res.Resources.NotFoundException($"No file for {type}/{name} in {Folder}");
        }

        public static XElement GetXml(string type, string name)
        {
            lock (_byId)
            {
                if (!_files.TryGetValue((type, name.ToLowerInvariant()), out var file)) return null;
                if (!_xmlCache.TryGetValue(file, out var root)) _xmlCache[file] = root = XElement.Load(file);
                return root;
            }
        }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids (android.R), the ones the app and the stand-in use.</summary>
    public sealed partial class Resource
    {
        public sealed class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }

        public sealed class Id
        {
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
            public const int Home = 0x0102002c;
            public const int Message = 0x0102000b;
        }

        public sealed class Integer
        {
            public const int ConfigShortAnimTime = 0x010e0000;
        }

        public sealed class Attribute
        {
            public const int ListDivider = 0x01010214;
        }
    }
}

namespace Android.Content.Res
{
    using Stubs.Android;

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// In Android, the system Resources hold only framework resources. This one answers for the
        /// app's resources as well, since every getter goes to AppResources.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public string GetString(int id) => AppResources.GetString(id);
        public string GetString(int id, params object[] formatArgs) => Stubs.Android.JavaFormat.Format(AppResources.GetString(id), formatArgs);
        public string[] GetStringArray(int id) => AppResources.GetStringArray(id);
        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(AppResources.GetColor(id));
        public int GetInteger(int id) => AppResources.GetInteger(id);
    }

    /// <summary>Styled attributes; the stand-in has no themes, so a drawable is a plain placeholder.</summary>
    public class TypedArray : Java.Lang.Object
    {
        /// <summary>
        /// Every index gives a new gray ColorDrawable. Android returns the drawable that the styled
        /// attribute holds, or null when it has none.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) => new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Gray);
        /// <summary>
        /// Does nothing here. Android hands the array back for reuse, and using it after recycling
        /// throws.
        /// </summary>
        public void Recycle() { }
    }
}

namespace Stubs.Android
{
    /// <summary>Java's String.format for the usual specifiers (%s, %d, %1$s...).</summary>
    public static class JavaFormat
    {
        public static string Format(string format, object[] args)
        {
            int next = 0;
            return System.Text.RegularExpressions.Regex.Replace(format ?? "", @"%(?:(\d+)\$)?([-#+ 0,(]*\d*(?:\.\d+)?)([sdfx%])", m =>
            {
                if (m.Groups[3].Value == "%") return "%";
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = i < args.Length ? args[i] : null;
                if (m.Groups[3].Value == "f" && arg is IFormattable f)
                {
                    var prec = m.Groups[2].Value.Contains('.') ? m.Groups[2].Value.Substring(m.Groups[2].Value.IndexOf('.') + 1) : "6";
                    return f.ToString("F" + prec, System.Globalization.CultureInfo.InvariantCulture);
                }
                // Width and flags are dropped, and %x is written in decimal, where Java pads and
                // writes hex. A missing argument gives an empty string here, where Java throws
                // MissingFormatArgumentException.
                return Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture);
            });
        }
    }
}
