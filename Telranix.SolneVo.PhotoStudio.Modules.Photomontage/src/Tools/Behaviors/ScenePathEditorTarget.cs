/*
 * Ties path editing to one scene element of a photomontage view model. UpdateCachedPath loads a
 * working copy of the element's geometry, split into single segments. BeginEditingInternal records
 * that copy's bounds. EndEditingInternal shifts the edited geometry so it starts at half the
 * stroke thickness, writes a poly-segment version back to the element, and, when the bounds
 * changed, resizes and retranslates the element so it keeps its place on screen.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;
using System.Windows;
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
     public class ScenePathEditorTarget : PathEditorTarget
    {
        private Base2DElement element;
        private Rect originalBounds;
        /// <summary>
        /// Stays true until the first UpdateCachedPath that finds a geometry. Only that call takes
        /// the rendered-geometry branch for a PathElement.
        /// </summary>
        private bool isFirstUpdate;

        internal ScenePathEditorTarget(PhotomontageViewModel vm)
          : base(vm)
        {
           isFirstUpdate = true;
            PathGeometry = new PathGeometry();
        }

        public override IPathElement EditingElement => (object)element as IPathElement;

        public override void RemovePath()
        {
            // Editing is ended first, even when there is no element. The selection is dropped
            // before the element is removed from the view model.
            EndEditing(false);
            if (element == null)
                return;
            ViewModel.ElementSelectionSet.RemoveSelection(element);
            ViewModel.RemoveElement(element);
        }

        public override void UpdateCachedPath()
        {
            if (element != null && ((IPathElement)element).PathGeometry != null)
            {
                // The first update rebuilds the cache from the rendered geometry via AddGeometry
                // and stores a copy back on the element, so element and cache start from the same
                // figures.
                if (isFirstUpdate && element is PathElement pathElement)
                {
                    isFirstUpdate = false;
                    PathGeometry = new PathGeometry();
                    PathGeometry.AddGeometry(pathElement.RenderedGeometry);
                    pathElement.PathGeometry = PathGeometry.CloneCurrentValue();
                }
                else
                {
                  isFirstUpdate = false;
                    // Cloning keeps edits to the cache away from the element until
                    // EndEditingInternal writes them back.
                    PathGeometry = ((IPathElement)element).PathGeometry.CloneCurrentValue();
                }
                // Single segments can each be addressed by index. EndEditingInternal collapses
                // them back before writing.
                PathGeometryHelper.SplitPolySegmentsToSingleSegments(PathGeometry);
            }
            else
                PathGeometry = new PathGeometry();
        }

        protected override void BeginEditingInternal()
        {
            base.BeginEditingInternal();
            // Taken after the base call and compared at the end to decide whether the element must
            // be resized.
            originalBounds = PathGeometry.Bounds;
        }

        protected override void EndEditingInternal(bool pathJustCreated)
        {
            base.EndEditingInternal(pathJustCreated);
            if (element == null)
                return;
            PathGeometry geometry = PathGeometry.CloneCurrentValue();
            Rect bounds = geometry.Bounds;
            // For a just-created path, the offset comes from the first point rather than the
            // bounds corner. A first point of (10,20) ends up at (h,h), where h is half the stroke
            // thickness.
            if (pathJustCreated)
            {
                Point firstPoint = PathGeometryHelper.GetFirstPoint(PathGeometry);
                bounds.X = firstPoint.X;
                bounds.Y = firstPoint.Y;
            }
            double halfStrokeThickness = ((PathElement)(object)element).HalfStrokeThickness;
            // With bounds at (50,30) and a half thickness of 2, the shift is (-48,-28), so the
            // geometry starts at (2,2) and leaves room for the stroke.
            PathGeometry = PathGeometry.TransformGeometry(new TranslateTransform()
            {
                X = halfStrokeThickness - bounds.X,
                Y = halfStrokeThickness - bounds.Y
            });
            // The cache stays in single-segment form, while the element receives the collapsed
            // clone.
            geometry = PathGeometry.CloneCurrentValue();
            PathGeometryHelper.CollapseSingleSegmentsToPolySegments(geometry);
            ((IPathElement)element).PathGeometry = geometry;
            if (!(bounds != originalBounds))
            {
                ViewModel.RefreshSelection();
            }
            else
            {
                // Inflating adds half the stroke on every side. A width of 100 with a half
                // thickness of 2 becomes 104.
                bounds.Inflate(halfStrokeThickness, halfStrokeThickness);
                // point1 is the new bounds' transform-origin point mapped before resizing, and
                // point2 is the element's origin mapped after resizing. Adding their difference to
                // the translation keeps the origin at the same screen spot.
                Point point1 = EditingElement.GetEffectiveRenderTransform().Transform(bounds.Center(element.RenderTransformOrigin));
                element.Width = bounds.Width;
                element.Height = bounds.Height;
                Point point2 = EditingElement.GetEffectiveRenderTransform().Transform(((object)EditingElement as PathElement).GetRenderTransformOriginInElementCoordinates());
                Vector vector = point1 - point2;
                element.TranslationX += vector.X;
                element.TranslationY += vector.Y;
                ViewModel.RefreshSelection();
            }
        }
    }
}
