/*
 * Renders an image node as a Rectangle stretched to fill, and leaves loading the actual image to
 * the document loader, keyed by Path.
 */
using System.IO;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;


namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class MemoryImageDocumentNode : ImageDocumentNode
    {

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Rectangle rectangle = new Rectangle();
            rectangle.Stretch = Stretch.Fill;

            // Without a loader the Rectangle is still built and styled but shows no image.
            if (loader != null)
            {
                loader.AddImage(rectangle, this.Path);
            }
            return ApplyProperties(rectangle);
        }


        public MemoryImageDocumentNode()
        {

        }

    }
}
