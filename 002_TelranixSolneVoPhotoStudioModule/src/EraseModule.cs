using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Prism.Ioc;
using Prism.Modularity;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.PhotoStudio.Core.Enums;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase;

/// <summary>
/// Prism module with no initialization work; the views and services come from the module
/// definition.
/// </summary>
public class EraseModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
