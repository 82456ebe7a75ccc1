// Stands in for Prism.Unity.UnityContainerExtension (Prism Library): the Prism container
// abstraction handed on to Unity.Container, which allows registrations after resolves.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension<IUnityContainer>
    {
        public UnityContainerExtension()
            : this(new UnityContainer())
        {
        }

        /// <summary>The extension registers itself as IContainerExtension, IContainerProvider and IContainerRegistry.</summary>
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            Instance.RegisterInstance(typeof(IContainerExtension), null, this, new ContainerControlledLifetimeManager());
            Instance.RegisterInstance(typeof(IContainerProvider), null, this, new ContainerControlledLifetimeManager());
            Instance.RegisterInstance(typeof(IContainerRegistry), null, this, new ContainerControlledLifetimeManager());
        }

        public IUnityContainer Instance { get; }

        public void FinalizeExtension()
        {
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
            => RegisterInstance(type, instance, null);

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            Instance.RegisterInstance(type, name, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
            => RegisterSingleton(from, to, null);

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, (c, t, n) => factoryMethod(), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
            => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type type, Func<object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, (c, t, n) => factoryMethod(), null);
            return this;
        }

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), null);
            return this;
        }

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);

        public bool IsRegistered(Type type, string name) => Instance.IsRegistered(type, name);

        /// <summary>
        /// Unity's own resolution exceptions surface unchanged here; Prism's extension wraps a
        /// failed resolve in a ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type) => Instance.Resolve(type, (string)null);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
            => Resolve(type, null, parameters);

        public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
        {
            var overrides = parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray();
            return Instance.Resolve(type, name, overrides);
        }
    }
}
