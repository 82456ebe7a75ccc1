/*
 * Two sealed kinds of PathPart address a piece of a scene element's path. PathPoint uses a point
 * index, and PathSegment2 uses the index of the point that ends the segment. Each passes its own
 * PartType to the base class. Both keep that index as PartIndex, so Clone rebuilds the same kind
 * with the same element, edit mode, figure and index.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System.Windows.Media;
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
     public sealed class PathPoint : PathPart
    {
        /// <summary>
        /// The `as` cast yields a null SceneElement when the IPathElement object is not a
        /// SceneElement.
        /// </summary>
        public PathPoint(IPathElement sceneElement, PathEditMode pathEditMode, int figureIndex, int pointIndex)
            : this((object)sceneElement as SceneElement, pathEditMode, figureIndex, pointIndex)
        {
        }

        public PathPoint(SceneElement sceneElement, PathEditMode pathEditMode, int figureIndex, int pointIndex)
            : base(sceneElement, pathEditMode, figureIndex, pointIndex, PartType.PathPoint)
        {
        }

        public override PathPart Clone() => new PathPoint(SceneElement, PathEditMode, FigureIndex, PartIndex);

        /// <summary>
        /// Figure 0, point 3 prints as "PathPoint(Figure = 0, Point = 3)".
        /// </summary>
        public override string ToString() => string.Format("PathPoint(Figure = {0}, Point = {1})", FigureIndex, PartIndex);
    }
    public sealed class PathSegment2 : PathPart
    {
        /// <summary>
        /// lastPointIndex names the segment by the point where it ends, and ToString reports it as
        /// Segment.
        /// </summary>
        public PathSegment2(IPathElement sceneElement, PathEditMode pathEditMode, int figureIndex, int lastPointIndex)
            : this((object)sceneElement as SceneElement, pathEditMode, figureIndex, lastPointIndex)
        {
        }

        public PathSegment2(SceneElement sceneElement, PathEditMode pathEditMode, int figureIndex, int lastPointIndex)
            : base(sceneElement, pathEditMode, figureIndex, lastPointIndex, PartType.PathSegment)
        {
        }

        public override PathPart Clone() => new PathSegment2(SceneElement, PathEditMode, FigureIndex, PartIndex);

        public override string ToString() => string.Format("PathSegment(Figure = {0}, Segment = {1})", FigureIndex, PartIndex);
    }
}
