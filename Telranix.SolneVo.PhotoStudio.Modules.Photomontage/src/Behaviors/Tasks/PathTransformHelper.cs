/*
 * Rescales a path element's geometry so that its outer bounds, stroke included, follow a requested
 * scale. The constructor snapshots the geometry, half stroke thickness and bounds size once. Each
 * Update call then scales that same snapshot, so repeated calls do not compound. Only ScenePath
 * mode writes the result back to the element; ClippingMask mode uses a zero stroke and takes no
 * snapshot.
 */
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    public class PathTransformHelper
    {
        private double oldHalfStroke;
        private PathGeometry initialGeometry;
        private Size _elementSize;
        Base2DElement _element;
        PathEditMode _editMode;

        public PathTransformHelper(Base2DElement element, PathEditMode pathType)
        {
            _element = element;
            _editMode = pathType;

            if (_editMode == PathEditMode.ScenePath)
            {
                // A cloned snapshot stays fixed while the element's live geometry is replaced on
                // every Update, so each scale is applied to the original shape.
                initialGeometry = ((IPathElement)_element).PathGeometry.CloneCurrentValue();
                oldHalfStroke = ((IPathElement)_element).HalfStrokeThickness;
            }
            else if (_editMode == PathEditMode.ClippingMask)
            {
                oldHalfStroke = 0;
            }

            // The size is read once, so every Update measures its factors against the starting
            // bounds.
            _elementSize = element.GetBounds().Size;
        }

        public void Update(double scaleX, double scaleY)
        {
            // The scale is corrected so the stroke keeps its width while the outer size scales
            // exactly. For example, width 100 with half stroke 2 and scaleX 2 gives (200 - 4) /
            // (100 - 4) ≈ 2.0417, and 96 × 2.0417 + 4 = 200.
            double strokeOffset = 2 * oldHalfStroke;
            // When the size is no larger than the stroke, the divisor would be zero or negative,
            // so the raw factor is kept.
            if (_elementSize.Width > strokeOffset)
                scaleX = (_elementSize.Width * scaleX - strokeOffset) / (_elementSize.Width - strokeOffset);

            if (_elementSize.Height > strokeOffset)
                scaleY = (_elementSize.Height * scaleY - strokeOffset) / (_elementSize.Height - strokeOffset);

            // Transformation automatically fit the mask
            Transform scaleTransform = new ScaleTransform
            {
                ScaleX = scaleX,
                ScaleY = scaleY,
                CenterX = oldHalfStroke,
                CenterY = oldHalfStroke
            };

            // Scaling about (halfStroke, halfStroke) keeps the geometry's stroke-inset corner
            // fixed. Only ScenePath mode writes the result back.
            var transfoGeometry = GeometryExtensions.TransformGeometry(initialGeometry, scaleTransform);
            if (_editMode == PathEditMode.ScenePath)
            {
                ((IPathElement)_element).PathGeometry = transfoGeometry;
            }
        }
    }
}
