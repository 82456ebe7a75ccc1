// Stands in for Prism.Ioc (Prism Library): IContainerProvider, IContainerRegistry,
// IContainerExtension, ContainerLocator and the generic registration/resolution extensions.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
        object Resolve(Type type, string name);
        object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterInstance(Type type, object instance, string name);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to, string name);
        IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod);
        IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        IContainerRegistry Register(Type type, Func<object> factoryMethod);
        IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public interface IContainerExtension<TContainer> : IContainerExtension
    {
        TContainer Instance { get; }
    }

    /// <summary>Holds the application's container for code that cannot have it injected.</summary>
    public static class ContainerLocator
    {
        private static Lazy<IContainerExtension> _lazyContainer;
        private static IContainerExtension _current;

        public static IContainerExtension Current => _current ??= _lazyContainer?.Value;

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            _lazyContainer = new Lazy<IContainerExtension>(factory);
        }

        public static void ResetContainer()
        {
            _current = null;
            _lazyContainer = null;
        }
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) => (T)provider.Resolve(typeof(T), parameters);

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);

        public static T Resolve<T>(this IContainerProvider provider, string name, params (Type Type, object Instance)[] parameters) => (T)provider.Resolve(typeof(T), name, parameters);

        public static bool IsRegistered<T>(this IContainerProvider provider) => provider is IContainerRegistry registry && registry.IsRegistered(typeof(T));

        public static bool IsRegistered<T>(this IContainerProvider provider, string name) => provider is IContainerRegistry registry && registry.IsRegistered(typeof(T), name);
    }

    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) => registry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance, string name) => registry.RegisterInstance(typeof(TInterface), instance, name);

        public static IContainerRegistry RegisterSingleton(this IContainerRegistry registry, Type type) => registry.RegisterSingleton(type, type);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<T> factoryMethod) => registry.RegisterSingleton(typeof(T), () => factoryMethod());

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<IContainerProvider, T> factoryMethod) => registry.RegisterSingleton(typeof(T), c => factoryMethod(c));

        public static IContainerRegistry Register(this IContainerRegistry registry, Type type) => registry.Register(type, type);

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static IContainerRegistry Register<T>(this IContainerRegistry registry, string name) => registry.Register(typeof(T), typeof(T), name);

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry Register<T>(this IContainerRegistry registry, Func<T> factoryMethod) => registry.Register(typeof(T), () => factoryMethod());

        public static IContainerRegistry Register<T>(this IContainerRegistry registry, Func<IContainerProvider, T> factoryMethod) => registry.Register(typeof(T), c => factoryMethod(c));

        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));

        public static bool IsRegistered<T>(this IContainerRegistry registry, string name) => registry.IsRegistered(typeof(T), name);
    }
}
