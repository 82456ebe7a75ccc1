// Stands in for Prism's RegisterForNavigation extensions (Prism Library): a view registered under
// a name (default: its type name) for region navigation, optionally with its view model.
using System;
using Prism.Mvvm;
using Prism.Regions;

namespace Prism.Ioc
{
    public static class RegionNavigationRegistrationExtensions
    {
        public static IContainerRegistry RegisterForNavigation(this IContainerRegistry containerRegistry, Type type, string name)
        {
            NavigationRegistry.Register(name, type);
            return containerRegistry.Register(typeof(object), type, name);
        }

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
            => containerRegistry.RegisterForNavigation(typeof(TView), string.IsNullOrWhiteSpace(name) ? typeof(TView).Name : name);

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            return containerRegistry.RegisterForNavigation<TView>(name);
        }
    }
}
