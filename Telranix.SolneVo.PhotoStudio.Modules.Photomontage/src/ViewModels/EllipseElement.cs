/*
 * Shape element whose outline is an ellipse inscribed in its local bounds, rebuilt on each read,
 * so a 100x50 element yields radii 50 and 25 centered at (50,25).
 */
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class EllipseElement : ShapeElement
    {
        protected EllipseDocumentNode EllipseDocumentNode => DocumentNode as EllipseDocumentNode;

        protected override Geometry DefiningGeometry
        {
            get
            {
                return new EllipseGeometry(GetBounds());
            }
        }
    }
}
