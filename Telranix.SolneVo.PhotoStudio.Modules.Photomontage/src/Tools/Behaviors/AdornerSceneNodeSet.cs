using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
    /// <summary>
    /// The selected elements seen as one box for the selection tracker and the transform tasks.
    /// The set's own coordinates are those of the elements' parent, so its render transform is the
    /// identity; Bounds is the union of the elements' bounds in the parent, taken when the set is
    /// made and again on each Update.
    /// </summary>
    public class AdornerSceneNodeSet
    {
        private readonly List<Base2DElement> _selection;
        private readonly CanonicalDecomposition _renderTransform = new CanonicalDecomposition();
        private Rect _bounds;
        private bool _isValid;
        private Point _renderTransformOrigin = new Point(0.5, 0.5);

        public AdornerSceneNodeSet(List<Base2DElement> selection)
        {
            _selection = selection;
            _bounds = ComputeBounds();
            _isValid = true;
        }

        /// <summary>
        /// Raised by Update after the bounds were taken again.
        /// </summary>
        public event EventHandler Updated;

        public List<Base2DElement> Selection => _selection;

        public Base2DElement PrimarySelection { get; set; }

        public bool AdornsMultipleElements => _selection.Count > 1;

        /// <summary>
        /// Angle the drawn box is turned by while a rotation runs; Update sets it back to zero.
        /// </summary>
        public double BoundingBoxRotationAngle { get; set; }

        /// <summary>
        /// True when every element has the same rotation.
        /// </summary>
        public bool HasHomogeneousRotation => _selection.Count == 0 || _selection.All(e => e.Rotation.IsClose(_selection[0].Rotation));

        /// <summary>
        /// Union of the elements' bounds in the parent, as last taken.
        /// </summary>
        public Rect Bounds => _bounds;

        /// <summary>
        /// Union of the elements' current bounds in the parent.
        /// </summary>
        public Rect BoundsInParent => ComputeBounds();

        public CanonicalDecomposition RenderTransform => _renderTransform;

        /// <summary>
        /// Relative to Bounds, (0.5, 0.5) being its centre.
        /// </summary>
        public Point RenderTransformOrigin
        {
            get { return _renderTransformOrigin; }
            set { _renderTransformOrigin = value; }
        }

        public Point RenderTransformOriginInElementCoordinates
        {
            get
            {
                if (_bounds.IsEmpty)
                    return new Point();
                return new Point(_bounds.X + _bounds.Width * _renderTransformOrigin.X, _bounds.Y + _bounds.Height * _renderTransformOrigin.Y);
            }
        }

        /// <summary>
        /// Maps the set's coordinates to those of relativeTo, or to the root when it is null.
        /// </summary>
        public Matrix GetTransformMatrix(Base2DElement relativeTo)
        {
            Matrix toRoot = Matrix.Identity;
            Base2DElement parent = _selection.Count > 0 ? _selection[0].ParentNode as Base2DElement : null;
            if (parent != null)
                toRoot = parent.GetTransformToRoot();
            if (relativeTo != null)
                toRoot *= relativeTo.GetTransformFromRoot();
            return toRoot;
        }

        public Matrix GetTransformMatrixToAdornerLayer()
        {
            return GetTransformMatrix(null);
        }

        /// <summary>
        /// Maps the set's coordinates (the parent's) to the element's own.
        /// </summary>
        public Matrix GetTransformFromElementSetToElement(Base2DElement element)
        {
            return element.GetTransformFromParent();
        }

        public void Invalidate()
        {
            _isValid = false;
        }

        /// <summary>
        /// Takes the bounds again; after Invalidate the rotation angle and the origin also go back
        /// to their start values.
        /// </summary>
        public void Update()
        {
            _bounds = ComputeBounds();
            if (!_isValid)
            {
                BoundingBoxRotationAngle = 0.0;
                _renderTransformOrigin = new Point(0.5, 0.5);
                _isValid = true;
            }
            Updated?.Invoke(this, EventArgs.Empty);
        }

        private Rect ComputeBounds()
        {
            Rect bounds = Rect.Empty;
            foreach (Base2DElement element in _selection)
                bounds.Union(element.GetBoundsInParent());
            return bounds;
        }
    }
}
