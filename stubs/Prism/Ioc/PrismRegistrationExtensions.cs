// Stands in for the registrations Prism's application base makes for its own services (Prism
// Library): event aggregator, region manager and dialog service as singletons.
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static class PrismRegistrationExtensions
    {
        public static IContainerRegistry RegisterRequiredTypes(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.Register<IRegionNavigationJournal, RegionNavigationJournal>();
            containerRegistry.Register<IRegionNavigationService, RegionNavigationService>();
            return containerRegistry;
        }
    }
}
