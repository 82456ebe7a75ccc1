/*
 * Gives every IServiceLocator lookup, GetService included, a single path. The untyped, keyed and
 * generic overloads all end in GetInstance(Type, string) or GetAllInstances(Type). These call the
 * abstract DoGetInstance and DoGetAllInstances that a subclass supplies. An exception thrown
 * during those calls is rewrapped as an ActivationException, which names the requested type and
 * keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telranix.SolneVo.Core.ServiceLocation
{
    /// <summary>
    /// Implements every IServiceLocator overload on top of DoGetInstance and DoGetAllInstances;
    /// a failure inside them is reported as an ActivationException.
    /// </summary>
    public abstract class ServiceLocatorImplBase : IServiceLocator
    {
        public virtual object GetService(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        /// <summary>
        /// A null key is formatted as an empty string, so the message shows a key of "" when there
        /// is no key.
        /// </summary>
        public virtual object GetInstance(Type serviceType, string key)
        {
            try
            {
                return DoGetInstance(serviceType, key);
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format(CultureInfo.CurrentCulture, "Activation error occurred while trying to get instance of type {0}, key \"{1}\"", serviceType.Name, key), ex);
            }
        }

        /// <summary>
        /// The try covers only the call to DoGetAllInstances. If that call returns a lazily
        /// evaluated sequence, exceptions raised later, while the caller enumerates, are not turned
        /// into ActivationException.
        /// </summary>
        public virtual IEnumerable<object> GetAllInstances(Type serviceType)
        {
            try
            {
                return DoGetAllInstances(serviceType);
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format(CultureInfo.CurrentCulture, "Activation error occurred while trying to get all instances of type {0}", serviceType.Name), ex);
            }
        }

        public virtual TService GetInstance<TService>()
        {
            // The cast follows the normal C# conversion rules, so a null result is returned as
            // null for a reference type TService.
            return (TService)GetInstance(typeof(TService), null);
        }

        public virtual TService GetInstance<TService>(string key)
        {
            return (TService)GetInstance(typeof(TService), key);
        }

        public virtual IEnumerable<TService> GetAllInstances<TService>()
        {
            // Cast is lazy, so an element that is not a TService throws InvalidCastException only
            // when the caller reaches it during enumeration.
            return GetAllInstances(typeof(TService)).Cast<TService>();
        }

        protected abstract object DoGetInstance(Type serviceType, string key);

        protected abstract IEnumerable<object> DoGetAllInstances(Type serviceType);
    }
}
