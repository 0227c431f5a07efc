// Replacement for MvvmCross 5's binding source side and its description parser (stand-in, see README).
// A source is a path ("A.B", "Errors[Key]", "." for the data context itself), a literal, or a call:
// If(c, a, b), Not(x) (or !x), or a value converter by name: Name(path[, parameter]).
// "Target Source, Converter=Name, ConverterParameter=x, Mode=TwoWay; Target2 Source2" is the layout form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    /// <summary>Collects the change subscriptions an evaluation made, so they can be dropped together.</summary>
    public sealed class MvxSourceWatch : IDisposable
    {
        readonly List<Action> _undo = new List<Action>();
        readonly Action _changed;

        public MvxSourceWatch(Action changed) { _changed = changed; }

        /// <summary>Calls back when `member` of `source` changes ("Item[]" for an indexer).</summary>
        public void Watch(object source, string member)
        {
            if (source is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler h = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member) _changed();
                };
                npc.PropertyChanged += h;
                _undo.Add(() => npc.PropertyChanged -= h);
            }
            else if (member == "Item[]" && source is INotifyCollectionChanged ncc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => _changed();
                ncc.CollectionChanged += h;
                _undo.Add(() => ncc.CollectionChanged -= h);
            }
        }

        public void Dispose()
        {
            foreach (var u in _undo) u();
            _undo.Clear();
        }
    }

    public abstract class MvxSourceExpression
    {
        /// <summary>The value for the data context; watch (may be null) subscribes to what it read.</summary>
        public abstract object Evaluate(object context, MvxSourceWatch watch, Type targetType);

        /// <summary>Writes a value from the target back; false where the source can't take one.</summary>
        public virtual bool TrySetValue(object context, object value) => false;

        public static bool IsTrue(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                case int i: return i != 0;
                case long l: return l != 0;
                case double d: return d != 0;
                case decimal m: return m != 0;
                default: return true;
            }
        }
    }

    public class MvxLiteralExpression : MvxSourceExpression
    {
        public MvxLiteralExpression(object value) { Value = value; }
        public object Value { get; }
        public override object Evaluate(object context, MvxSourceWatch watch, Type targetType) => Value;
    }

    /// <summary>A property path: names joined by '.', and [key] indexers.</summary>
    public class MvxPathExpression : MvxSourceExpression
    {
        /// <summary>Each step: (name, null) for a property, (null, key) for an indexer.</summary>
        readonly List<(string Name, string Key)> _steps = new List<(string, string)>();

        public MvxPathExpression(string path)
        {
            Path = (path ?? "").Trim();
            int i = 0;
            var p = Path;
            while (i < p.Length)
            {
                if (p[i] == '.') { i++; continue; }
                if (p[i] == '[')
                {
                    int end = p.IndexOf(']', i);
                    if (end < 0) end = p.Length;
                    _steps.Add((null, p.Substring(i + 1, end - i - 1).Trim().Trim('\'', '"')));
                    i = end + 1;
                    continue;
                }
                int start = i;
                while (i < p.Length && p[i] != '.' && p[i] != '[') i++;
                _steps.Add((p.Substring(start, i - start).Trim(), null));
            }
        }

        public string Path { get; }

        public override object Evaluate(object context, MvxSourceWatch watch, Type targetType)
        {
            var current = context;
            foreach (var step in _steps)
            {
                if (current == null) return null;
                watch?.Watch(current, step.Name ?? "Item[]");
                current = Read(current, step);
            }
            return current;
        }

        public override bool TrySetValue(object context, object value)
        {
            if (_steps.Count == 0) return false;
            var parent = context;
            for (int i = 0; i < _steps.Count - 1 && parent != null; i++) parent = Read(parent, _steps[i]);
            if (parent == null) return false;
            var last = _steps[_steps.Count - 1];
            if (last.Name != null)
            {
                var prop = MvxReflection.FindProperty(parent.GetType(), last.Name);
                if (prop == null || !prop.CanWrite) return false;
                prop.SetValue(parent, MvxReflection.ChangeType(value, prop.PropertyType));
                return true;
            }
            var indexer = MvxReflection.FindIndexer(parent.GetType());
            if (indexer == null || !indexer.CanWrite) return false;
            var keyType = indexer.GetIndexParameters()[0].ParameterType;
            indexer.SetValue(parent, MvxReflection.ChangeType(value, indexer.PropertyType), new[] { MvxReflection.ChangeType(last.Key, keyType) });
            return true;
        }

        static object Read(object source, (string Name, string Key) step)
        {
            if (step.Name != null)
            {
                var prop = MvxReflection.FindProperty(source.GetType(), step.Name);
                return prop?.GetValue(source);
            }
            if (source is IDictionary dict) return dict.Contains(step.Key) ? dict[step.Key] : null;
            var indexer = MvxReflection.FindIndexer(source.GetType());
            if (indexer == null) return null;
            var key = MvxReflection.ChangeType(step.Key, indexer.GetIndexParameters()[0].ParameterType);
            var contains = source.GetType().GetMethod("ContainsKey");
            if (contains != null && !(bool)contains.Invoke(source, new[] { key })) return null;
            if (source is IList list && key is int n && (n < 0 || n >= list.Count)) return null;
            try { return indexer.GetValue(source, new[] { key }); }
            catch (TargetInvocationException) { return null; }
        }
    }

    /// <summary>A value converter around an inner source; two-way through ConvertBack.</summary>
    public class MvxConverterExpression : MvxSourceExpression
    {
        readonly IMvxValueConverter _converter;
        readonly string _converterName;

        public MvxConverterExpression(MvxSourceExpression inner, string converterName, IMvxValueConverter converter, object parameter)
        {
            Inner = inner;
            _converterName = converterName;
            _converter = converter;
            Parameter = parameter;
        }

        public MvxSourceExpression Inner { get; }
        public object Parameter { get; }

        IMvxValueConverter Converter => _converter ?? MvxReflection.FindConverter(_converterName);

        public override object Evaluate(object context, MvxSourceWatch watch, Type targetType)
        {
            var value = Inner.Evaluate(context, watch, typeof(object));
            var converter = Converter;
            return converter == null ? value : converter.Convert(value, targetType ?? typeof(object), Parameter, CultureInfo.CurrentUICulture);
        }

        public override bool TrySetValue(object context, object value)
        {
            var converter = Converter;
            if (converter != null)
            {
                value = converter.ConvertBack(value, typeof(object), Parameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.UnsetValue) return false;
            }
            return Inner.TrySetValue(context, value);
        }
    }

    /// <summary>If(cond, a[, b]) and Not(x).</summary>
    public class MvxFunctionExpression : MvxSourceExpression
    {
        readonly string _name;
        readonly MvxSourceExpression[] _args;

        public MvxFunctionExpression(string name, MvxSourceExpression[] args)
        {
            _name = name;
            _args = args;
        }

        public static bool IsFunction(string name) => name == "If" || name == "Not";

        public override object Evaluate(object context, MvxSourceWatch watch, Type targetType)
        {
            if (_name == "Not") return !IsTrue(_args[0].Evaluate(context, watch, typeof(bool)));
            var condition = IsTrue(_args[0].Evaluate(context, watch, typeof(bool)));
            if (condition) return _args.Length > 1 ? _args[1].Evaluate(context, watch, targetType) : true;
            return _args.Length > 2 ? _args[2].Evaluate(context, watch, targetType) : null;
        }
    }

    /// <summary>One binding of a description: target property, source, mode.</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public MvxSourceExpression Source { get; set; }
        public MvxBindingMode Mode { get; set; }
    }

    /// <summary>Parses MvxBind texts and source expressions.</summary>
    public class MvxBindingDescriptionParser
    {
        readonly string _text;
        int _pos;

        MvxBindingDescriptionParser(string text) { _text = text ?? ""; }

        /// <summary>"Target Source[, Converter=Name][, ConverterParameter=x][, Mode=m]; ..."</summary>
        public static List<MvxBindingDescription> Parse(string bindText)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var part in SplitTopLevel(bindText ?? "", ';'))
            {
                var text = part.Trim();
                if (text.Length == 0) continue;
                int space = 0;
                while (space < text.Length && !char.IsWhiteSpace(text[space]) && text[space] != ',') space++;
                var target = text.Substring(0, space);
                var pieces = SplitTopLevel(text.Substring(space), ',');
                string sourceText = "", converter = null, mode = null;
                object parameter = null;
                bool first = true;
                foreach (var raw in pieces)
                {
                    var piece = raw.Trim();
                    var eq = TopLevelEquals(piece);
                    if (eq > 0)
                    {
                        var key = piece.Substring(0, eq).Trim();
                        var value = piece.Substring(eq + 1).Trim();
                        // Keys other than Converter, ConverterParameter, Mode and Path are
                        // dropped. So FallbackValue, which MvvmCross's Swiss syntax accepts, has
                        // no effect in this stub.
                        switch (key)
                        {
                            case "Converter": converter = value; break;
                            case "ConverterParameter": parameter = new MvxBindingDescriptionParser(value).ParseLiteralOrWord(); break;
                            case "Mode": mode = value; break;
                            case "Path": sourceText = value; break;
                        }
                    }
                    else if (first) sourceText = piece;
                    first = false;
                }
                var source = ParseSource(sourceText);
                if (converter != null) source = new MvxConverterExpression(source, converter, null, parameter);
                result.Add(new MvxBindingDescription
                {
                    TargetName = target,
                    Source = source,
                    Mode = mode == null ? MvxBindingMode.Default : (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), mode, true)
                });
            }
            return result;
        }

        /// <summary>A source expression alone: path, literal or call; empty means the data context itself.</summary>
        public static MvxSourceExpression ParseSource(string text)
        {
            var parser = new MvxBindingDescriptionParser(text);
            parser.SkipSpace();
            if (parser._pos >= parser._text.Length) return new MvxPathExpression("");
            return parser.ParseExpression();
        }

        /// <summary>
        /// This stub parses only literals, paths, '!', If, Not and converter calls. Operators such
        /// as +, == or &amp;&amp; that MvvmCross's Tibet syntax accepts end the expression here,
        /// and the rest of the text is ignored.
        /// </summary>
        MvxSourceExpression ParseExpression()
        {
            SkipSpace();
            if (_pos >= _text.Length) return new MvxLiteralExpression(null);
            var c = _text[_pos];
            if (c == '!')
            {
                _pos++;
                return new MvxFunctionExpression("Not", new[] { ParseExpression() });
            }
            if (c == '\'' || c == '"' || char.IsDigit(c) || (c == '-' && _pos + 1 < _text.Length && char.IsDigit(_text[_pos + 1])))
                return new MvxLiteralExpression(ParseLiteralOrWord());
            int start = _pos;
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_')) _pos++;
            var word = _text.Substring(start, _pos - start);
            SkipSpace();
            if (word.Length > 0 && _pos < _text.Length && _text[_pos] == '(')
            {
                _pos++;
                var args = new List<MvxSourceExpression>();
                SkipSpace();
                while (_pos < _text.Length && _text[_pos] != ')')
                {
                    args.Add(ParseExpression());
                    SkipSpace();
                    if (_pos < _text.Length && _text[_pos] == ',') _pos++;
                }
                _pos++;
                if (MvxFunctionExpression.IsFunction(word)) return new MvxFunctionExpression(word, args.ToArray());
                var inner = args.Count > 0 ? args[0] : new MvxPathExpression("");
                var parameter = args.Count > 1 ? args[1].Evaluate(null, null, typeof(object)) : null;
                return new MvxConverterExpression(inner, word, null, parameter);
            }
            if (word == "true" || word == "false") return new MvxLiteralExpression(word == "true");
            if (word == "null") return new MvxLiteralExpression(null);
            // A path: the word so far, then .Name and [key] parts.
            _pos = start;
            int depth = 0;
            while (_pos < _text.Length)
            {
                var ch = _text[_pos];
                if (ch == '[') depth++;
                else if (ch == ']') depth--;
                else if (depth == 0 && !(char.IsLetterOrDigit(ch) || ch == '_' || ch == '.')) break;
                _pos++;
            }
            return new MvxPathExpression(_text.Substring(start, _pos - start));
        }

        /// <summary>A quoted string, a number, true/false/null, or else the bare word as a string.</summary>
        object ParseLiteralOrWord()
        {
            SkipSpace();
            if (_pos >= _text.Length) return null;
            var c = _text[_pos];
            if (c == '\'' || c == '"')
            {
                var sb = new StringBuilder();
                _pos++;
                while (_pos < _text.Length && _text[_pos] != c)
                {
                    if (_text[_pos] == '\\' && _pos + 1 < _text.Length) _pos++;
                    sb.Append(_text[_pos++]);
                }
                _pos++;
                return sb.ToString();
            }
            int start = _pos;
            while (_pos < _text.Length && _text[_pos] != ',' && _text[_pos] != ')') _pos++;
            var word = _text.Substring(start, _pos - start).Trim();
            if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (word == "true" || word == "false") return word == "true";
            return word == "null" ? null : word;
        }

        void SkipSpace()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos])) _pos++;
        }

        /// <summary>Splits at separators outside quotes, parentheses and brackets.</summary>
        static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0') { if (c == '\\') i++; else if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        /// <summary>Index of an '=' outside quotes and brackets that follows a plain word, or -1.</summary>
        static int TopLevelEquals(string piece)
        {
            int i = 0;
            while (i < piece.Length && (char.IsLetterOrDigit(piece[i]) || piece[i] == '_')) i++;
            while (i < piece.Length && char.IsWhiteSpace(piece[i])) i++;
            return i > 0 && i < piece.Length && piece[i] == '=' && (i + 1 >= piece.Length || piece[i + 1] != '=') ? i : -1;
        }
    }

    /// <summary>Reflection helpers shared by the source and target sides.</summary>
    public static class MvxReflection
    {
        /// <summary>The most derived public instance property of that name (a `new` one hides the base's).</summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        public static PropertyInfo FindIndexer(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.GetIndexParameters().Length == 1);

        public static IMvxValueConverter FindConverter(string name)
            => Mvx.TryResolve(out IMvxValueConverterLookup lookup) ? lookup.Find(name) : null;

        /// <summary>Best-effort conversion of a value to the type a property or view takes.</summary>
        public static object ChangeType(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            if (value == MvxBindingConstant.UnsetValue) value = null;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                if (type == typeof(string)) return "";
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            var target = underlying ?? type;
            try
            {
                if (value is string s)
                {
                    if (s.Length == 0 && underlying != null) return null;
                    if (target.IsEnum) return Enum.Parse(target, s, true);
                }
                if (target.IsEnum) return Enum.ToObject(target, value);
                if (value is IConvertible) return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            catch (InvalidCastException) { }
            return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
        }
    }
}
