// Replacement for MvvmCross 5's binding context, bindings and fluent binding sets (stand-in, see README):
// IMvxBindingContextOwner, MvxBindingContext, CreateBindingSet / CreateBinding with For, To,
// SourceDescribed, WithConversion, OneWay/TwoWay/OneTime and Apply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Logging;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxUpdateableBinding : IMvxDataConsumer, IDisposable
    {
    }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>Holds the bindings of one view (or row); a new DataContext goes to each of them.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        object _dataContext;

        public MvxBindingContext(object dataContext = null) { _dataContext = dataContext; }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value)) return;
                _dataContext = value;
                foreach (var b in _bindings.ToArray()) b.Value.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
            => _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));

        public void ClearAllBindings()
        {
            foreach (var b in _bindings) b.Value.Dispose();
            _bindings.Clear();
        }

        /// <summary>Binds `target` by an MvxBind text ("Text Name; Click Command") and registers the bindings.</summary>
        public void BindDescribed(object target, string bindText)
        {
            foreach (var description in MvxBindingDescriptionParser.Parse(bindText))
            {
                var binding = MvxFullBinding.Create(target, description, _dataContext);
                if (binding != null) RegisterBinding(target, binding);
            }
        }
    }

    /// <summary>One live binding: source expression on the data context to one target property.</summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        readonly IMvxTargetBinding _target;
        readonly MvxSourceExpression _source;
        readonly MvxBindingMode _mode;
        MvxSourceWatch _watch;
        object _dataContext;
        bool _updatingTarget, _updatingSource, _disposed;

        public static IMvxTargetBindingFactory TargetFactory
            => Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry registry) ? registry : Default;

        static readonly MvxTargetBindingFactoryRegistry Default = NewDefault();

        static MvxTargetBindingFactoryRegistry NewDefault()
        {
            var registry = new MvxTargetBindingFactoryRegistry();
            MvvmCross.Binding.Droid.Target.MvxAndroidTargetFactories.Register(registry);
            return registry;
        }

        /// <summary>Null (with a log line) when the target has nothing of that name.</summary>
        public static MvxFullBinding Create(object target, MvxBindingDescription description, object dataContext)
        {
            var targetBinding = TargetFactory.CreateBinding(target, description.TargetName);
            if (targetBinding == null)
            {
                MvxTraceLogProvider.Mvx.Warn("No binding target {0} on {1}", description.TargetName, target?.GetType().Name);
                return null;
            }
            return new MvxFullBinding(targetBinding, description, dataContext);
        }

        public MvxFullBinding(IMvxTargetBinding target, MvxBindingDescription description, object dataContext)
        {
            _target = target;
            _source = description.Source;
            _mode = description.Mode == MvxBindingMode.Default ? target.DefaultMode : description.Mode;
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += OnTargetChanged;
            }
            _dataContext = dataContext;
            UpdateFromSource();
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                UpdateFromSource();
            }
        }

        void OnSourceChanged()
        {
            if (Mvx.TryResolve(out IMvxMainThreadDispatcher dispatcher)) dispatcher.RequestMainThreadAction(UpdateFromSource);
            else UpdateFromSource();
        }

        void UpdateFromSource()
        {
            if (_disposed || _updatingSource) return;
            _watch?.Dispose();
            _watch = null;
            // Without a data context the target keeps what it shows.
            if (_dataContext == null) return;
            _watch = _mode == MvxBindingMode.OneTime || _mode == MvxBindingMode.OneWayToSource ? null : new MvxSourceWatch(OnSourceChanged);
            object value;
            try { value = _source.Evaluate(_dataContext, _watch, _target.TargetType); }
            catch (Exception e)
            {
                MvxTraceLogProvider.Mvx.Warn("Binding source failed: {0}", e.Message);
                value = null;
            }
            if (_mode == MvxBindingMode.OneWayToSource) return;
            if (value == MvxBindingConstant.UnsetValue) value = null;
            _updatingTarget = true;
            try { _target.SetValue(value); }
            catch (Exception e)
            {
                MvxTraceLogProvider.Mvx.ErrorException("Problem seen during binding execution", e);
            }
            finally { _updatingTarget = false; }
        }

        void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_updatingTarget || _disposed || _dataContext == null) return;
            _updatingSource = true;
            try { _source.TrySetValue(_dataContext, e.Value); }
            catch (Exception ex) { MvxTraceLogProvider.Mvx.Warn("Binding back to source failed: {0}", ex.Message); }
            finally { _updatingSource = false; }
        }

        public void Dispose()
        {
            _disposed = true;
            _watch?.Dispose();
            _target.ValueChanged -= OnTargetChanged;
            _target.Dispose();
        }
    }

    /// <summary>One fluent binding; For/To/... change it in place and return it.</summary>
    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        readonly IMvxBindingContextOwner _owner;
        readonly TTarget _target;
        string _targetName, _sourcePath, _sourceDescription, _converterName;
        IMvxValueConverter _converter;
        object _converterParameter;
        MvxBindingMode _mode;

        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            _owner = owner;
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) { _targetName = targetPropertyName; return this; }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
            => For(MvxPropertyPath.From(targetProperty));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) { _sourcePath = sourcePropertyPath; return this; }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
            => To(MvxPropertyPath.From(sourceProperty));

        public MvxFluentBindingDescription<TTarget, TSource> SourceDescribed(string sourceDescription) { _sourceDescription = sourceDescription; return this; }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            _converterName = converterName;
            _converterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            _converter = converter;
            _converterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) { _mode = mode; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);

        /// <summary>Creates the binding on the owner's context, with its current data context.</summary>
        public void Apply()
        {
            var source = _sourceDescription != null
                ? MvxBindingDescriptionParser.ParseSource(_sourceDescription)
                : new MvxPathExpression(_sourcePath ?? "");
            if (_converter != null || _converterName != null)
                source = new MvxConverterExpression(source, _converterName, _converter, _converterParameter);
            var description = new MvxBindingDescription
            {
                TargetName = _targetName ?? DefaultTargetName(_target),
                Source = source,
                Mode = _mode
            };
            var context = _owner.BindingContext ?? (_owner.BindingContext = new MvxBindingContext());
            var binding = MvxFullBinding.Create(_target, description, context.DataContext);
            if (binding != null) context.RegisterBinding(_target, binding);
        }

        /// <summary>What a binding without For binds: Text on text views, Click on buttons.</summary>
        static string DefaultTargetName(object target)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                if (t.FullName == "Android.Widget.Button") return "Click";
                if (t.FullName == "Android.Widget.TextView") return "Text";
            }
            return "Text";
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxFluentBindingDescription<TTarget, object> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target) { }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<Action> _applies = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_owner, childTarget);
            _applies.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            foreach (var apply in _applies) apply();
            _applies.Clear();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(self);

        /// <summary>A binding whose target is the owner itself.</summary>
        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescription<TTarget>(self, self);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner self, TTarget target)
            where TTarget : class
            => new MvxFluentBindingDescription<TTarget>(self, target);
    }

    /// <summary>Turns v => v.A.B / vm => vm.Errors["K"] into "A.B" / "Errors[K]".</summary>
    public static class MvxPropertyPath
    {
        public static string From(LambdaExpression lambda)
        {
            var parts = new List<string>();
            var e = lambda.Body;
            while (true)
            {
                if (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked)) e = u.Operand;
                else if (e is MemberExpression m) { parts.Insert(0, "." + m.Member.Name); e = m.Expression; }
                else if (e is MethodCallExpression c && c.Method.Name == "get_Item" && c.Arguments.Count == 1)
                {
                    var key = Expression.Lambda(c.Arguments[0]).Compile().DynamicInvoke();
                    parts.Insert(0, "[" + key + "]");
                    e = c.Object;
                }
                else if (e is IndexExpression ix && ix.Arguments.Count == 1)
                {
                    var key = Expression.Lambda(ix.Arguments[0]).Compile().DynamicInvoke();
                    parts.Insert(0, "[" + key + "]");
                    e = ix.Object;
                }
                else break;
            }
            return string.Concat(parts).TrimStart('.');
        }
    }
}
