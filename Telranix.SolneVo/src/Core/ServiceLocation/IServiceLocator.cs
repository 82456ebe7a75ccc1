/*
 * Service lookup contract extending IServiceProvider: it fetches one instance by type, optionally
 * by key, or all instances, in both untyped and generic forms.
 */
using System;
using System.Collections.Generic;
namespace Telranix.SolneVo.Core.ServiceLocation
{
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType);
        object GetInstance(Type serviceType, string key);
        IEnumerable<object> GetAllInstances(Type serviceType);
        TService GetInstance<TService>();
        TService GetInstance<TService>(string key);
        IEnumerable<TService> GetAllInstances<TService>();
    }
}
