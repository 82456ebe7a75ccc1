using Prism.Ioc;
using Prism.Modularity;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Module class (for Prism)
    /// </summary>
    public class PhotomontageModule : IModule
    {
        #region IModule implementation

        /// <summary>
        /// Load merge.
        /// </summary>
        /// <param name="containerProvider">Container provider</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
        #endregion
    }
}
