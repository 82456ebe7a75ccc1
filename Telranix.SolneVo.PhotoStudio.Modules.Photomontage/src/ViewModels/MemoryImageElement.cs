using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class EmbeddedImageElement : MemoryImageElement
    {
        /// <summary>
        /// Typed view of the node, which is null when the node is not an EmbeddedImageDocumentNode.
        /// </summary>
        protected EmbeddedImageDocumentNode EmbeddedImageDocumentNode => DocumentNode as EmbeddedImageDocumentNode;
    }

    public class MemoryImageElement : ImageElement
    {
        /// <summary>
        /// Typed view of the node, which is null when the node is not a MemoryImageDocumentNode.
        /// </summary>
        protected MemoryImageDocumentNode MemoryImageDocumentNode => DocumentNode as MemoryImageDocumentNode;

        /// <summary>
        /// Shows the bitmap the image cache now holds under the node's path (the main image
        /// slot), or nothing when that bitmap is gone.
        /// </summary>
        internal void SetMainImage()
        {
            ImageBrush.ImageSource = CheckCache(MemoryImageDocumentNode.Path);
        }
    }
}
