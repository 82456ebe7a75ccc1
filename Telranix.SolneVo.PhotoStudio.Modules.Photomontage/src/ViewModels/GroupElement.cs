namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{

    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
    using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

    public class GroupElement : ContainerElement
    {
        /// <summary>
        /// Gets the document node associated to this scene element.
        /// </summary>
        protected GroupDocumentNode DocumentNode => base.DocumentNode as GroupDocumentNode;
    }
}
