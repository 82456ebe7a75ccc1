// Stands in for Prism.Modularity.IModule (Prism Library): a module registers its types, then
// initializes once the container is built.
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
