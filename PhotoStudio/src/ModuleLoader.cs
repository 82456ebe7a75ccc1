using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using Prism.Modularity;
using Telranix.SolneVo.PhotoStudio.Modules.Edit;
using Telranix.SolneVo.PhotoStudio.Modules.Erase;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement;

namespace Telranix.SolneVo.PhotoStudio.Shell
{
    /// <summary>
    /// The modules the editor ships with. Each registers its services, views and its module
    /// definition (a named IModuleDefinition), then initializes.
    /// </summary>
    public static class ModuleLoader
    {
        public static IModule[] CreateModules() => new IModule[]
        {
            new RemoveBgModule(),
            new EraseModule(),
            new SkyReplacementModule(),
            new EditModule(),
            new PhotomontageModule()
        };

        public static void Load(IContainerExtension container, IEnumerable<IModule> modules)
        {
            var loaded = modules.ToList();
            foreach (var module in loaded)
            {
                module.RegisterTypes(container);
            }
            foreach (var module in loaded)
            {
                module.OnInitialized(container);
            }
        }
    }
}
