// Replacement for MvvmCross 5's binding target side: IMvxTargetBinding and its base classes, the target
// factory registry with MvxCustomBindingFactory<T>, and the reflection target used for any other public
// property (stand-in, see README). A property P with an event PChanged is two-way by default.
using System;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Binding.Bindings.SourceSteps;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        readonly WeakReference _target;

        protected MvxTargetBinding(object target) { _target = new WeakReference(target); }

        protected object Target => _target.Target;

        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public abstract void SetValue(object value);
        public virtual void SubscribeToEvents() { }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing) { }
    }

    /// <summary>Sets through SetValueImpl on the live target, skipping a collected one.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target) { }

        /// <summary>
        /// Nothing here keeps ValueChanged from firing while SetValueImpl runs, so a target whose
        /// setter raises its own change event sends the value straight back. MvvmCross's own class
        /// ignores FireValueChanged during that call.
        /// </summary>
        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null) return;
            SetValueImpl(target, MvxReflection.ChangeType(value, TargetType));
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    /// <summary>Any public property by reflection; two-way when the target has an event named PropertyChanged-style "PChanged".</summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        readonly PropertyInfo _property;
        readonly EventInfo _changedEvent;
        Delegate _handler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            _changedEvent = target.GetType().GetEvent(property.Name + "Changed");
        }

        public override Type TargetType => _property.PropertyType;

        public override MvxBindingMode DefaultMode => _changedEvent != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (_property.CanWrite) _property.SetValue(target, value);
        }

        public override void SubscribeToEvents()
        {
            var target = Target;
            if (_changedEvent == null || target == null || _handler != null) return;
            EventHandler onChanged = (s, e) => FireValueChanged(_property.GetValue(target));
            _handler = Delegate.CreateDelegate(_changedEvent.EventHandlerType, onChanged.Target, onChanged.Method, false)
                       ?? onChanged;
            if (_changedEvent.EventHandlerType.IsInstanceOfType(_handler)) _changedEvent.AddEventHandler(target, _handler);
            else _handler = null;
        }

        protected override void Dispose(bool isDisposing)
        {
            var target = Target;
            if (_handler != null && target != null) _changedEvent.RemoveEventHandler(target, _handler);
            _handler = null;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory
    {
        /// <summary>The binding for that target and name, or null when this factory doesn't make it.</summary>
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        readonly string _targetName;
        readonly Func<TTarget, IMvxTargetBinding> _creator;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> creator)
        {
            _targetName = targetName;
            _creator = creator;
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
            => targetName == _targetName && target is TTarget typed ? _creator(typed) : null;
    }

    /// <summary>
    /// The latest registered factory that makes the binding wins; with none, a public property of
    /// that name is bound by reflection; else null.
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        readonly List<IMvxPluginTargetBindingFactory> _factories = new List<IMvxPluginTargetBindingFactory>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            lock (_factories) _factories.Add(factory);
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null) return null;
            IMvxPluginTargetBindingFactory[] factories;
            lock (_factories) factories = _factories.ToArray();
            for (int i = factories.Length - 1; i >= 0; i--)
            {
                var binding = factories[i].CreateBinding(target, targetName);
                if (binding != null) return binding;
            }
            var property = MvxReflection.FindProperty(target.GetType(), targetName);
            return property == null ? null : new MvxPropertyInfoTargetBinding(target, property);
        }
    }
}

namespace MvvmCross.Binding.Droid.Target
{
    /// <summary>Base of Android view targets: SetValueImpl(view, value) with the value already of TargetType.</summary>
    public abstract class MvxAndroidTargetBinding : MvvmCross.Binding.Bindings.Target.MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }
}
