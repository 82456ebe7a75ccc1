using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prism.Ioc;
using Prism.Modularity;

namespace Telranix.SolneVo.PhotoStudio.Shell
{
    /// <summary>
    /// Loads the installed modules from Modules/&lt;Name&gt;/ beside the program, where each keeps its
    /// assembly, module.def and assets. Each module registers its services, views and its module
    /// definition (a named IModuleDefinition), then initializes.
    /// </summary>
    public static class ModuleLoader
    {
        public const string ModulesFolderName = "Modules";
        public const string ModuleAssemblyPattern = "Telranix.SolneVo.PhotoStudio.Modules.*.dll";

        public static IModule[] CreateModules()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, ModulesFolderName);
            if (!Directory.Exists(folder))
            {
                return Array.Empty<IModule>();
            }
            return Directory.GetDirectories(folder)
                .SelectMany(d => Directory.GetFiles(d, ModuleAssemblyPattern))
                .Select(Assembly.LoadFrom)
                .SelectMany(a => a.GetExportedTypes())
                .Where(t => typeof(IModule).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IModule)Activator.CreateInstance(t))
                .ToArray();
        }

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
