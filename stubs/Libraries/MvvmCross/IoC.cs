// Replacement for MvvmCross 5's IoC container and its static `Mvx` front (stand-in, see README).
// Types are built by their public constructor, each parameter resolved from the container.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform.IoC
{
    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }

    public interface IMvxIoCProvider
    {
        bool CanResolve(Type type);
        bool CanResolve<T>() where T : class;
        object Resolve(Type type);
        T Resolve<T>() where T : class;
        bool TryResolve(Type type, out object resolved);
        bool TryResolve<T>(out T resolved) where T : class;
        void RegisterSingleton(Type type, object theObject);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        object IoCConstruct(Type type);
        T IoCConstruct<T>() where T : class;
    }

    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        static MvxSimpleIoCContainer _instance;
        public static MvxSimpleIoCContainer Instance => _instance ?? Initialize();

        /// <summary>Starts a fresh, empty container and makes it the one `Mvx` uses.</summary>
        public static MvxSimpleIoCContainer Initialize() => _instance = new MvxSimpleIoCContainer();

        readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        void Set(Type type, Func<object> resolver)
        {
            lock (_resolvers) _resolvers[type] = resolver;
        }

        Func<object> Get(Type type)
        {
            lock (_resolvers) return _resolvers.TryGetValue(type, out var r) ? r : null;
        }

        public bool CanResolve(Type type) => Get(type) != null;
        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public object Resolve(Type type)
        {
            var resolver = Get(type) ?? throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
            return resolver();
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public bool TryResolve(Type type, out object resolved)
        {
            var resolver = Get(type);
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var o);
            resolved = (T)o;
            return ok;
        }

        public void RegisterSingleton(Type type, object theObject) => Set(type, () => theObject);
        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => RegisterSingleton(typeof(TInterface), theObject);

        /// <summary>Built on first resolve; a failed build is tried again on the next resolve.</summary>
        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            TInterface instance = null;
            var building = false;
            var gate = new object();
            Set(typeof(TInterface), () =>
            {
                lock (gate)
                {
                    if (instance != null) return instance;
                    if (building) throw new MvxIoCResolveException("Circular dependency while building " + typeof(TInterface).FullName);
                    building = true;
                    try { return instance = theConstructor(); }
                    finally { building = false; }
                }
            });
        }

        public void RegisterType(Type tFrom, Type tTo) => Set(tFrom, () => IoCConstruct(tTo));
        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => RegisterType(typeof(TFrom), typeof(TTo));
        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Set(typeof(TInterface), () => constructor());

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Uses the public constructor with the most parameters that the container can satisfy
        /// (a parameter with a default value may stay unregistered).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            if (constructors.Count == 0)
                throw new MvxIoCResolveException("No public constructor on " + type.FullName);
            var chosen = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                         ?? constructors[0];
            var args = chosen.GetParameters().Select(p =>
            {
                if (CanResolve(p.ParameterType)) return Resolve(p.ParameterType);
                if (p.HasDefaultValue) return p.DefaultValue;
                throw new MvxIoCResolveException($"Failed to resolve parameter {p.Name} of type {p.ParameterType.FullName} when creating {type.FullName}");
            }).ToArray();
            return chosen.Invoke(args);
        }
    }
}

namespace MvvmCross.Platform
{
    /// <summary>Static front of the container, as the app calls it.</summary>
    public static class Mvx
    {
        static IMvxIoCProvider Ioc => MvxSimpleIoCContainer.Instance;

        public static bool CanResolve<TService>() where TService : class => Ioc.CanResolve<TService>();
        public static bool CanResolve(Type type) => Ioc.CanResolve(type);
        public static TService Resolve<TService>() where TService : class => Ioc.Resolve<TService>();
        public static object Resolve(Type type) => Ioc.Resolve(type);
        public static bool TryResolve<TService>(out TService service) where TService : class => Ioc.TryResolve(out service);

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class => Ioc.RegisterSingleton(service);
        public static void RegisterSingleton<TInterface>(Func<TInterface> serviceConstructor) where TInterface : class => Ioc.RegisterSingleton(serviceConstructor);
        public static void RegisterSingleton(Type type, object service) => Ioc.RegisterSingleton(type, service);

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Ioc.RegisterSingleton<TInterface>(Ioc.IoCConstruct<TType>());

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Ioc.RegisterSingleton<TInterface>(() => Ioc.IoCConstruct<TType>());

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Ioc.RegisterSingleton(constructor);

        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface => Ioc.RegisterType<TInterface, TType>();
        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Ioc.RegisterType(constructor);
        public static void RegisterType(Type tInterface, Type tType) => Ioc.RegisterType(tInterface, tType);

        public static T IocConstruct<T>() where T : class => Ioc.IoCConstruct<T>();
        public static object IocConstruct(Type type) => Ioc.IoCConstruct(type);
    }
}
