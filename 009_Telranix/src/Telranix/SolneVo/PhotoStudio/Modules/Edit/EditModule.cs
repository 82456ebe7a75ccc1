using Prism.Ioc;
using Prism.Modularity;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit
{
    /// <summary>
    /// Prism module entry point; the editing workspace itself is described by EditModuleDefinition.
    /// </summary>
    public class EditModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
