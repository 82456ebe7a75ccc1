/*
 * Treats a set of scene elements as one box. It merges their render transforms into a shared
 * rotation, skew and sign-only scale, and unions their bounds in that shared frame. It also places
 * and hit-tests the resize, skew, rotate, move, copy, delete and edit handles around that box.
 * Transform and bounds are computed lazily and together: Invalidate marks them stale and raises a
 * "Tracker" change, and the next read of RenderTransform or Bounds rebuilds both. Handle sizes are
 * screen pixels, turned into document units through the zoom of the primary element's view.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
    public class TrackerHelper : INotifyPropertyChanged
    {
        #region Fields

        private SceneElementCollection _Elements;
        /// <summary>
        /// Position of the primary element in _Elements. It stays -1 until PrimaryElement is
        /// assigned, and reading PrimaryElement at -1 throws from the List indexer.
        /// </summary>
        private int _PrimaryIndex;
        /// <summary>
        /// True while _RenderTransform and _Bounds are stale. It is set on construction and by
        /// Invalidate, and cleared only at the end of _UpdateTransform.
        /// </summary>
        private bool _NeedsUpdate;
        private CompositeTransform _RenderTransform;
        /// <summary>
        /// Union of element bounds in the set's own frame. After a non-empty update its X and Y are
        /// zero, and the former offset is held in _RenderTransform's translation.
        /// </summary>
        private Rect _Bounds;
        /// <summary>
        /// Used only when Elements does not hold exactly one element; a single element reads and
        /// writes its own origin instead.
        /// </summary>
        private Point _RenderTransformOrigin;
        private bool _IsScaling;
        private bool _IsInSelectionMode;
        #endregion

        #region Properties

        public SceneElementCollection Elements
        {
            get
            {
                return _Elements;
            }
            set
            {
                _Elements = value;
            }
        }

        public SceneElement PrimaryElement
        {
            get
            {
                return _Elements[_PrimaryIndex];
            }
            set
            {
                // An element not found in Elements is ignored, and the previous primary index is
                // kept.
                var index = _Elements.IndexOf(value);
                if (index >= 0)
                {
                    _PrimaryIndex = index;
                }
            }
        }

        public bool AdornsMultipleElements
        {
            get { return _Elements.Count > 1; }
        }

        public bool IsScaling
        {
            get { return _IsScaling; }
            set
            {
                if (_IsScaling != value)
                {
                    _IsScaling = value;
                    OnPropertyChanged("IsScaling");
                }
            }
        }

        public Point RenderTransformOrigin
        {
            get
            {
                // With exactly one element, the origin is forwarded to that element, so editing it
                // changes the element itself. Otherwise only the local field changes, and
                // _UpdateTransform resets it to (0.5, 0.5) whenever the bounds are non-empty.
                if (Elements.Count == 1)
                {
                    return ((Base2DElement)PrimaryElement).RenderTransformOrigin;
                }
                return _RenderTransformOrigin;
            }
            set
            {
                if (Elements.Count == 1)
                {
                    ((Base2DElement)PrimaryElement).RenderTransformOrigin = value;
                }
                else
                {
                    _RenderTransformOrigin = value;
                }
            }
        }
        #endregion

        #region Methods

        public TrackerHelper()
        {
            // Starts stale so the first read of RenderTransform or Bounds computes them.
            _NeedsUpdate = true;
            _RenderTransformOrigin = new Point(0.5, 0.5);
            _Elements = new SceneElementCollection();
            _PrimaryIndex = -1;
        }

        public void Invalidate()
        {
            // Only marks the geometry stale and notifies listeners under the name "Tracker";
            // nothing is recomputed until a getter or UpdateIfNecessary runs.
            _NeedsUpdate = true;
            OnTrackerChanged();
        }
        #endregion

        #region Transform properties
        public bool NeedsUpdate
        {
            get { return _NeedsUpdate; }
        }

        public void UpdateIfNecessary()
        {
            if (NeedsUpdate)
            {
                _UpdateTransform();
            }
        }

        public CompositeTransform RenderTransform
        {
            get
            {
                // A value assigned through the setter does not clear NeedsUpdate, so while the
                // tracker is stale it is overwritten here on the next read.
                UpdateIfNecessary();
                return _RenderTransform;
            }
            set
            {
                _RenderTransform = value;
            }
        }

        public Rect Bounds
        {
            get
            {
                UpdateIfNecessary();
                // Rect.Empty has negative-infinite width and height, so when no element
                // contributed bounds (none held, or all disposed), a zero rect at the origin is
                // returned instead.
                if (_Bounds.Width >= 0.0 && _Bounds.Height >= 0.0)
                {
                    return _Bounds;
                }
                return new Rect(0.0, 0.0, 0.0, 0.0);
            }
            set
            {
                _Bounds = value;
            }
        }
        #endregion

        #region Transform calculation

        /// <summary>
        /// The shared transform must be computed first, because each element's bounds are mapped
        /// into the frame it defines; then the union's offset is folded into that transform's
        /// translation.
        /// </summary>
        private void _UpdateTransform()
        {
            // Compute the composite transform to the root element
            _RenderTransform = _CalculateRenderTransform();

            // Compute the bounds
            _Bounds = Rect.Empty;
            // Each element's effective transform is followed by this inverse, so its bounds land
            // in the set's frame, where the shared rotation and skew are removed.
            Matrix inverseRenderTransform = _RenderTransform.Value.SafeInverse();
            foreach (Base2DElement element in Elements)
            {
                // Disposed elements add nothing to the bounds, but they still count in
                // Elements.Count below.
                if (((DisposableNotificationObject)element).IsDisposed)
                {
                    continue;
                }

                var transformToRoot = element.GetEffectiveRenderTransform();

                var bounds = element.GetBounds();
                var compositeMatrix = transformToRoot * inverseRenderTransform;
                var effectiveTransform = new MatrixTransform(compositeMatrix);
                var transformedBounds = effectiveTransform.TransformBounds(bounds);

                // A union with Rect.Empty yields the other rect, so the first live element seeds
                // the bounds.
                _Bounds.Union(transformedBounds);
            }
            // Compensate the bounds offset in the render transform
            if (!_Bounds.IsEmpty)
            {
                _RenderTransformOrigin = Elements.Count == 1 ? ((Base2DElement)PrimaryElement).RenderTransformOrigin : new Point(0.5, 0.5);
                // Moves the bounds' offset into the translation. Example: identity transform,
                // bounds at (10, 20) sized 100×50, origin (0.5, 0.5). If Center returns (60, 45),
                // the translation becomes (60−50, 45−25) = (10, 20), so the rect zeroed below
                // still maps to where the union was.
                var currentPosition = _RenderTransform.Transform(_Bounds.Center(_RenderTransformOrigin));
                var offset = new Vector(_Bounds.Width * _RenderTransformOrigin.X, _Bounds.Height * _RenderTransformOrigin.Y);
                offset = -offset;
                _RenderTransform.TranslationX += currentPosition.X;
                _RenderTransform.TranslationY += currentPosition.Y;
                _RenderTransform.TranslationX += offset.X;
                _RenderTransform.TranslationY += offset.Y;

                // From here on, Bounds starts at (0, 0), and every handle position is found by
                // transforming points of this rect.
                _Bounds.X = 0.0;
                _Bounds.Y = 0.0;
            }

            _NeedsUpdate = false;
        }

        /// <summary>
        /// TransformBounds returns the axis-aligned rect enclosing the transformed box, so under
        /// rotation this is larger than the tracked box; no parent transform is applied.
        /// </summary>
        public Rect GetBoundsInAdornerLayer()
        {
            UpdateIfNecessary();
            var effectiveTransform = new MatrixTransform(this.GetEffectiveRenderTransform());
            return effectiveTransform.TransformBounds(Bounds);
        }

        public Point GetRenderTransformOriginInElementCoordinates()
        {
            // The origin expressed as a point inside Bounds, which is the pivot used by
            // GetEffectiveRenderTransform.
            return Bounds.Center(RenderTransformOrigin);
        }

        public Matrix GetRenderTransform()
        {
            return RenderTransform.Value;
        }

        public Matrix GetParentTransform()
        {
            // Only the first element's parent is used. The result is identity when Elements is
            // empty or when that parent is not a Base2DElement.
            var transform = Matrix.Identity;
            if (Elements.Count > 0)
            {
                var element = Elements[0] as Base2DElement;
                var parent = element.ParentNode as Base2DElement;
                if (parent != null)
                {
                    transform *= parent.GetTransformToRoot();
                }
            }
            return transform;
        }

        public Matrix GetTransformToRoot()
        {
            // WPF matrices act on row vectors, so the set's effective render transform is applied
            // first, then the parent chain.
            return GetEffectiveRenderTransform() * GetParentTransform();
        }

        /// <summary>
        /// Applies the shared transform about the origin point: a point p maps to (p − o)·M + o.
        /// TranslatePrepend shifts the origin to zero before M, and Translate shifts it back after.
        /// </summary>
        public Matrix GetEffectiveRenderTransform()
        {
            var renderTransformOrigin = GetRenderTransformOriginInElementCoordinates();
            var renderTransform = GetRenderTransform();
            renderTransform.TranslatePrepend(-renderTransformOrigin.X, -renderTransformOrigin.Y);
            renderTransform.Translate(renderTransformOrigin.X, renderTransformOrigin.Y);
            return renderTransform;
        }

        public Matrix GetTransformFromElementToElementSet(Base2DElement element)
        {
            // Goes from the element's local space up to root, then back through the inverse of the
            // set's effective render transform.
            var elementToRoot = element.GetTransformToRoot();
            var inverseSetTransform = GetEffectiveRenderTransform().SafeInverse();
            return elementToRoot * inverseSetTransform;
        }

        /// <summary>
        /// Builds the part of the element transforms that all elements agree on. Elements without a
        /// document node are skipped, and an empty set returns a fresh CompositeTransform.
        /// </summary>
        private CompositeTransform _CalculateRenderTransform()
        {
            bool firstElement = false;
            var renderTransform = new CompositeTransform();
            double prevRotation = 0;
            foreach (Base2DElement element in Elements)
            {
                if (element.DocumentNode == null) continue;

                var transform = element.RenderTransform.ConvertToCompositeTransform();

                if (!firstElement)
                {
                    // The first element with a document node seeds the result. Its scale is cut to
                    // its sign, so only mirroring carries over: ScaleX −2.5 becomes −1, and a zero
                    // scale stays 0.
                    renderTransform = transform;
                    renderTransform.ScaleX = Math.Sign(renderTransform.ScaleX);
                    renderTransform.ScaleY = Math.Sign(renderTransform.ScaleY);
                    // Normalizes to [0, 360): −90 % 360 is −90, plus 360 gives 270, so angles of
                    // −90 and 270 compare equal.
                    prevRotation = renderTransform.RotationAngle % 360.0;
                    if (prevRotation < 0) prevRotation += 360.0;
                    firstElement = true;
                }
                else
                {
                    // When elements disagree on mirroring, that axis falls back to an unmirrored
                    // 1.
                    if (Math.Sign(transform.ScaleX) != Math.Sign(renderTransform.ScaleX))
                    {
                        renderTransform.ScaleX = 1;
                    }
                    if (Math.Sign(transform.ScaleY) != Math.Sign(renderTransform.ScaleY))
                    {
                        renderTransform.ScaleY = 1;
                    }

                    var rotation = transform.RotationAngle % 360.0;
                    if (rotation < 0) rotation += 360.0;

                    // Any mismatch in rotation or skew drops rotation and both skews to 0, leaving
                    // an axis-aligned box. Later elements are still compared against prevRotation
                    // from the seed, but against the zeroed skews.
                    if (!rotation.IsClose(prevRotation) || !transform.SkewX.IsClose(renderTransform.SkewX) ||
                        !transform.SkewY.IsClose(renderTransform.SkewY))
                    {
                        renderTransform.RotationAngle = 0;
                        renderTransform.SkewX = 0;
                        renderTransform.SkewY = 0;
                    }
                }
            }

            // Translation is discarded here; _UpdateTransform rebuilds it from the bounds.
            renderTransform.TranslationX = 0;
            renderTransform.TranslationY = 0;

            return renderTransform;
        }
        #endregion

        #region Event handling

        public void OnTrackerChanged()
        {
            OnPropertyChanged("Tracker");
        }
        #endregion

        #region SelectionMode

        public bool IsInSelectionMode
        {
            get { return _IsInSelectionMode; }
            set
            {
                if (_IsInSelectionMode != value)
                {
                    _IsInSelectionMode = value;
                    OnPropertyChanged("IsInSelectionMode");
                }
            }
        }
        #endregion

        #region Changement Notification

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String name)
        {
            // The null check lets the flags change before any listener subscribes.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Geometry Helper
        /// <summary>
        /// The primary element's view model, or null when Elements is empty. Zoom, selection set
        /// and view lookups all go through it.
        /// </summary>
        private SceneViewModel ActiveViewModel
        {
            get
            {
                if (Elements.Count > 0)
                {
                    return PrimaryElement.ViewModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Converts screen pixels to document units. At zoom 2, 9 pixels become 4.5. With no
        /// elements it returns 1.0 whatever the distance.
        /// </summary>
        public double FromPixels(double distance)
        {
            var scene = ActiveViewModel;
            if (scene != null)
            {
                var zoomFactor = (scene.DefaultView as PhotomontageView).ZoomFactor;
                return distance / zoomFactor;
            }

            return 1.0;
        }

        /// <summary>
        /// Checks in priority order, and the first match wins: resize handles, then skew handles,
        /// then the box outline as Move, then the element bodies. None is returned when nothing is
        /// hit.
        /// </summary>
        public SelectionHandleHitResult SelectionHandleHitTest(Point position)
        {
            var scene = ActiveViewModel;

            // Returning here keeps IsHandleEnabled from reading a null ActiveViewModel.
            if (Elements.Count == 0)
                return SelectionHandleHitResult.None;

            double radius;

            // Handle hits
            var selectionHandleHitResult = SelectionHandleHitResult.None;
            // Steps through every enum value from TopLeft to Bottom in declared order; values in
            // between that IsHandleEnabled rejects are skipped.
            for (var hit = SelectionHandleHitResult.TopLeft; hit <= SelectionHandleHitResult.Bottom; hit++)
            {
                if (IsHandleEnabled(hit) && GetHandlePosition(hit, out radius).Distance(position) < radius)
                {
                    selectionHandleHitResult = hit;
                    break;
                }
            }

            // Skew Handle hits
            if (selectionHandleHitResult == SelectionHandleHitResult.None)
            {
                for (var hit = SelectionHandleHitResult.SkewTop; hit <= SelectionHandleHitResult.SkewBottom; hit++)
                {
                    if (IsHandleEnabled(hit) && GetHandlePosition(hit, out radius).Distance(position) < radius)
                    {
                        selectionHandleHitResult = hit;
                        break;
                    }
                }
            }

            // Move Handle hits
            if (selectionHandleHitResult == SelectionHandleHitResult.None)
            {
                // For the move gesture we want to hit the box anywhere
                var topLeft = GetHandlePosition(SelectionHandleHitResult.TopLeft, out radius);
                // radius ends as the corner-handle radius. It serves as the tolerance band around
                // each edge of the box, so a click near the outline anywhere counts as a move.
                var topRight = GetHandlePosition(SelectionHandleHitResult.TopRight, out radius);
                var bottomRight = GetHandlePosition(SelectionHandleHitResult.BottomRight, out radius);
                var bottomLeft = GetHandlePosition(SelectionHandleHitResult.BottomLeft, out radius);

                if (PointExtensions.ClosestPointDistanceOnLineSegment(position, topLeft, topRight) < radius
                    || PointExtensions.ClosestPointDistanceOnLineSegment(position, topRight, bottomRight) < radius
                    || PointExtensions.ClosestPointDistanceOnLineSegment(position, bottomRight, bottomLeft) < radius
                    || PointExtensions.ClosestPointDistanceOnLineSegment(position, bottomLeft, topLeft) < radius)
                {
                    selectionHandleHitResult = SelectionHandleHitResult.Move;
                }
            }

            // Body hits
            if (selectionHandleHitResult == SelectionHandleHitResult.None && IsHandleEnabled(SelectionHandleHitResult.Selection))
            {
                // The pointer is mapped through the active editing container's transform to root
                // before asking the view for selectable elements at that point. Any overlap with
                // Elements counts as a body hit.
                var editingContainer = (scene as PhotomontageViewModel).ActiveEditingContainer;
                var transformedHitPoint = editingContainer.GetTransformToRoot().Transform(position);
                var hitTest = (scene.DefaultView as PhotomontageView).GetElementsAtPoint(transformedHitPoint, delegate (SceneElement s) { return s.IsSelectable ? s : null; });
                foreach (var element in Elements)
                {
                    if (hitTest.Contains(element))
                    {
                        selectionHandleHitResult = SelectionHandleHitResult.Selection;
                        break;
                    }
                }
            }
            return selectionHandleHitResult;
        }

        public Boolean IsHandleEnabled(SelectionHandleHitResult hitResult)
        {
            // The Center handle is never hit-testable. Note that the rules below read the view
            // model's selection set, not Elements, and need at least one element.
            if (hitResult == SelectionHandleHitResult.Center) return false;

            // A single selected line exposes only its two endpoint handles and Move.
            if (ActiveViewModel.ElementSelectionSet.Count == 1 && (ActiveViewModel.ElementSelectionSet.PrimarySelection is LineElement))
            {
                switch (hitResult)
                {
                    case SelectionHandleHitResult.TopLeftLine:
                    case SelectionHandleHitResult.BottomRightLine:
                        return true;
                    default:
                        return hitResult == SelectionHandleHitResult.Move;
                }
            }
            else if ((hitResult == SelectionHandleHitResult.TopLeftLine) || (hitResult == SelectionHandleHitResult.BottomRightLine))
            {
                // The line endpoint handles are disabled for every other selection.
                return false;
            }

            // When more than one element is selected, the skew handles are disabled, because the
            // shared skew may already have been reset to zero.
            if (ActiveViewModel.ElementSelectionSet.Count > 1)
            {
                if (hitResult == SelectionHandleHitResult.SkewLeft ||
                    hitResult == SelectionHandleHitResult.SkewRight ||
                    hitResult == SelectionHandleHitResult.SkewTop ||
                    hitResult == SelectionHandleHitResult.SkewBottom)
                {
                    return false;
                }
            }
            
            return true;
        }

        public Point GetHandlePosition(SelectionHandleHitResult hitResult, Boolean addParentToRoot = false)
        {
            double radius;
            return GetHandlePosition(hitResult, out radius, addParentToRoot);
        }

        /// <summary>
        /// Handle sizes in screen pixels; FromPixels converts them at the current zoom.
        /// </summary>
        static public readonly double HandleSize = 9;
        static public readonly double MoveHandleSize = 24;
        static public readonly double RotationHandleSize = 24;

        /// <summary>
        /// Returns the perpendicular of basis, flipped if needed so its dot product with reference
        /// is non-negative. Under skew the axes are not orthogonal, so offsets along it go straight
        /// out from an edge, and mirroring keeps them on the outward side.
        /// </summary>
        private Vector _OrientedPerpendicular(Vector basis, Vector reference)
        {
            var perpendicular = basis.Perpendicular();
            if (perpendicular.Dot(reference) < 0.0)
            {
                perpendicular = -perpendicular;
            }
            return perpendicular;
        }

        public Point GetHandlePosition(SelectionHandleHitResult hitResult, out double radius, Boolean addParentToRoot = false)
        {
            // addParentToRoot chooses root coordinates over the set's own effective frame. The out
            // radius is the hit circle used by SelectionHandleHitTest.
            var renderTransform = addParentToRoot ? GetTransformToRoot() : this.GetEffectiveRenderTransform();
            var basisX = renderTransform.BasisX().Normalized();
            var basisY = renderTransform.BasisY().Normalized();

            // At zoom 1, margin is 4.5, and the radius 4.5·√2 ≈ 6.36 is the circle through the
            // corners of the 9-pixel handle square.
            var margin = this.FromPixels(HandleSize) * 0.5;
            var rotationHandleMargin = this.FromPixels(30);
            var copyHandleMargin = this.FromPixels(22);

            var radiusMultiplier = System.Math.Sqrt(2);
            var orientedBounds = Bounds;

            switch (hitResult)
            {
                case SelectionHandleHitResult.TopLeft:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.TopLeft);
                case SelectionHandleHitResult.TopLeftLine:
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.TopLeft);
                case SelectionHandleHitResult.TopRight:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.TopRight);
                case SelectionHandleHitResult.BottomLeft:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.BottomLeft);
                case SelectionHandleHitResult.BottomRight:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.BottomRight);
                case SelectionHandleHitResult.BottomRightLine:
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.BottomRight);
                case SelectionHandleHitResult.Top:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.TopCenter());
                case SelectionHandleHitResult.Right:
                    basisX = _OrientedPerpendicular(basisY, basisX);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.MiddleRight());
                case SelectionHandleHitResult.Left:
                    basisX = _OrientedPerpendicular(basisY, basisX);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.MiddleLeft());
                case SelectionHandleHitResult.Bottom:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.BottomCenter());
                case SelectionHandleHitResult.SkewTop:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    // Skew handles sit two margins outside the edge midpoint along the outward
                    // perpendicular, beyond the resize handle at the same spot.
                    return renderTransform.Transform(orientedBounds.TopCenter()) + (-basisY) * 2.0 * margin;
                case SelectionHandleHitResult.SkewRight:
                    basisX = _OrientedPerpendicular(basisY, basisX);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.MiddleRight()) + basisX * 2.0 * margin;
                case SelectionHandleHitResult.SkewLeft:
                    basisX = _OrientedPerpendicular(basisY, basisX);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.MiddleLeft()) + (-basisX) * 2.0 * margin;
                case SelectionHandleHitResult.SkewBottom:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.BottomCenter()) + basisY * 2.0 * margin;
                case SelectionHandleHitResult.Center:
                    radius = radiusMultiplier * margin;
                    return renderTransform.Transform(orientedBounds.Center(this.RenderTransformOrigin));
                case SelectionHandleHitResult.RotationRight:
                    basisX = _OrientedPerpendicular(basisY, basisX);
                    // The rotation handle sits 30 pixels past the right midpoint, with a larger
                    // hit radius of √2·12 pixels.
                    radius = radiusMultiplier * this.FromPixels(0.5 * RotationHandleSize);
                    return renderTransform.Transform(orientedBounds.MiddleRight()) + basisX * rotationHandleMargin;
                case SelectionHandleHitResult.Move:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * this.FromPixels(0.5 * MoveHandleSize);
                    // The Move handle sits 22 pixels beyond the bottom-right corner along both
                    // axes.
                    return renderTransform.Transform(orientedBounds.BottomRight) + (basisX + basisY) * copyHandleMargin;
                case SelectionHandleHitResult.Copy:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * this.FromPixels(0.5 * MoveHandleSize);
                    // Copy, Delete and Edit form a row above the top-left corner, with step d =
                    // 2·margin + 12 pixels. Copy is d above, Delete is also d to the right, and
                    // Edit is 2d to the right.
                    return renderTransform.Transform(orientedBounds.TopLeft) + (-basisY) * (2.0 * margin + this.FromPixels(0.5 * MoveHandleSize));
                case SelectionHandleHitResult.Delete:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * this.FromPixels(0.5 * MoveHandleSize);
                    return renderTransform.Transform(orientedBounds.TopLeft) + (basisX - basisY) * (2.0 * margin + this.FromPixels(0.5 * MoveHandleSize));
                case SelectionHandleHitResult.Edit:
                    basisY = _OrientedPerpendicular(basisX, basisY);
                    radius = radiusMultiplier * this.FromPixels(0.5 * MoveHandleSize);
                    return renderTransform.Transform(orientedBounds.TopLeft) + (2 * basisX - basisY) * (2.0 * margin + this.FromPixels(0.5 * MoveHandleSize));
                default:
                    // Values without a position, such as None or Selection, throw.
                    throw new ArgumentOutOfRangeException("hitResult");
            }
        }
        #endregion
    }
}
