/*
 * Keeps one registered instance per interface type in a dictionary, returns it on lookup, and
 * disposes every registered instance that implements IDisposable when the locator itself is
 * disposed.
 */
using System;
using System.Collections.Generic;

namespace Telranix.SolneVo.Core.ServiceLocation
{
    public class SolneVoServiceLocator : ServiceLocatorImplBase, IDisposable
    {
        private Dictionary<Type, object> m_services;
      
        public void RegisterInstance<TInterface>(TInterface instance)
        {
            // Dictionary.Add throws if the same type is registered twice, so each type maps to
            // exactly one instance.
            m_services.Add(typeof(TInterface), instance);
        }

        public SolneVoServiceLocator()
            : base()
        {
            m_services = new Dictionary<Type, object>();
        }

        public void Dispose()
        {
            foreach (KeyValuePair<Type, object> entry in m_services)
            {
                if (entry.Value is IDisposable)
                    (entry.Value as IDisposable).Dispose();
            }
        }

        protected override Object DoGetInstance(Type serviceType, String key)
        {
            // Unregistered types return null here rather than throwing, and the key argument plays
            // no part.
            if(!m_services.ContainsKey(serviceType))
                return null;
            return m_services[serviceType];
        }

        protected override IEnumerable<Object> DoGetAllInstances(Type serviceType)
        {
            throw new NotImplementedException();
        }
    }
}
