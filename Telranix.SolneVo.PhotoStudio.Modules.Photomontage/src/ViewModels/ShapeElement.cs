/*
 * Turns a subclass's defining geometry into a stretched, stroke-aware rendered geometry for a 2D
 * element whose stroke, thickness and fill are stored on a shape document node. RenderedGeometry
 * first calls CacheDefiningGeometry and then EnsureGeometry. EnsureGeometry computes a
 * scale-and-offset matrix from Stretch, the stroke thickness, Width/Height and the defining bounds
 * (via GetStretchedSize), stores it in _geometryTransform and applies it to a copy of
 * DefiningGeometry. The cached _renderedGeometry and _pen are shared state: property-change
 * handling nulls them when size, geometry, stretch or stroke change, and they are rebuilt on the
 * next read.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Class ShapeElement.
    /// </summary>
    public abstract class ShapeElement : Base2DElement
    {
        #region Fields

        /// <summary>
        /// Null means stale; otherwise it holds either Geometry.Empty or a transformed copy of
        /// DefiningGeometry built by EnsureGeometry.
        /// </summary>
        private Geometry _renderedGeometry;

        /// <summary>
        /// Created lazily from the current stroke and thickness and kept afterwards; changing
        /// either discards it so it is rebuilt on next access.
        /// </summary>
        private Pen _pen;
        /// <summary>
        /// Last matrix built by ComputeGeometryTransformAndStretchedSize; while it is null, it is
        /// treated as identity.
        /// </summary>
        private MatrixTransform _geometryTransform;
        private Stretch _stretch;

        #endregion Fields

        #region Protected (internal) methods

        /// <summary>
        /// The shape in its own coordinates; its bounds drive every stretch computation below.
        /// </summary>
        protected abstract Geometry DefiningGeometry { get; }

        #endregion Protected (internal) methods

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public ShapeElement()
        {
            Trace.PublicMember();

            // Fill scales each axis independently, so the body exactly fills Width×Height minus
            // the stroke.
            _stretch = Stretch.Fill;
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Stroke, StrokeThickness and Fill all read and write through this node rather than
        /// through fields of their own.
        /// </summary>
        protected ShapeDocumentNode ShapeDocumentNode => DocumentNode as ShapeDocumentNode;

        #endregion

        /// <summary>
        /// Size, geometry and stretch changes only drop the rendered geometry. Stroke changes also
        /// drop the pen, which holds the old brush and thickness, and raise ComputedMargin, since
        /// the thickness enters both the stretched size and the offset.
        /// </summary>
        protected override void OnPropertyChangedInternal(string propertyName)
        {
            base.OnPropertyChangedInternal(propertyName);

            // InvalidateStretchSize
            if (propertyName == nameof(Width) ||
                propertyName == nameof(Height) ||
                propertyName == nameof(PathGeometry) ||
                propertyName == nameof(Stretch))
            {
                _renderedGeometry = (Geometry)null!;

                RaisePropertyChanged(nameof(RenderedGeometry));
            }
            else if (propertyName == nameof(Stroke) ||
                     propertyName == nameof(StrokeThickness))
            {
                // Implicit margin
                _renderedGeometry = (Geometry)null!;
                _pen = null;

                RaisePropertyChanged(nameof(RenderedGeometry));
                RaisePropertyChanged(nameof(ComputedMargin));
            }
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        /// <value>The stroke.</value>
        public Brush Stroke
        {
            get => ShapeDocumentNode.Stroke;
            set
            {
                // Brushes are compared by reference, so only a different instance is written and
                // announced.
                if (ShapeDocumentNode.Stroke != value)
                {
                    ShapeDocumentNode.Stroke = value;
                    RaisePropertyChanged(nameof(Stroke));
                }
            }
        }

        /// <summary>
        /// The 0–100 range applies to the property-bar editor only; the setter accepts any value,
        /// and GetPen and GetStrokeThickness use the absolute value.
        /// </summary>
        [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Thickness, ToolTip = "Property_Stroke", Header = "Property_StrokeThickness", MinValue = 0, MaxValue = 100, DefaultValue = 0, AutoToolTipFormat = "N", StringTable = typeof(StringTable), Icon = "strokecolor.svg!", Priority = 2)]
        public virtual double StrokeThickness
        {
            get => ShapeDocumentNode.StrokeThickness;
            set
            {
                if (ShapeDocumentNode.StrokeThickness != value)
                {
                    ShapeDocumentNode.StrokeThickness = value;

                    RaisePropertyChanged(nameof(StrokeThickness));
                }
            }
        }

        /// <summary>
        /// Fill is not among the names that invalidate geometry, because it does not change bounds
        /// or stroke.
        /// </summary>
        [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.SingleColor, ToolTip = "Property_Fill", StringTable = typeof(StringTable), Icon = "fillcolor.svg!", Priority = 3)]
        public virtual Brush Fill
        {
            get => ShapeDocumentNode.Fill;
            set
            {
                if (ShapeDocumentNode.Fill != value)
                {
                    ShapeDocumentNode.Fill = value;
                    RaisePropertyChanged(nameof(Fill));
                }
            }
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------

        internal virtual void CacheDefiningGeometry()
        {
            
        }

        /// <summary>
        /// Drops the rendered geometry, so it is rebuilt from the defining geometry on the next
        /// read.
        /// </summary>
        protected void MarkDefiningGeometryForUpdate()
        {
            _renderedGeometry = (Geometry)null!;

            RaisePropertyChanged(nameof(RenderedGeometry));
        }

        #region Render and layout

        /// <summary>
        /// Builds _renderedGeometry only when it is null. Calling
        /// ComputeGeometryTransformAndStretchedSize here also refreshes _geometryTransform before
        /// that matrix is applied below.
        /// </summary>
        internal void EnsureGeometry()
        {
            if (_renderedGeometry == null)
            {
                var size = new Size(Width, Height);
                var inflatedSize = ComputeGeometryTransformAndStretchedSize(Stretch, GetStrokeThickness(),
                    size, GetDefiningGeometryBounds());

                // NaN in either dimension, or Size.Empty, caches Geometry.Empty and skips the
                // transform entirely.
                if (IsSizeNaNEmptyOrZero(inflatedSize))
                {
                    _renderedGeometry = Geometry.Empty;
                    return;
                }

                _renderedGeometry = DefiningGeometry;

                if (Stretch != Stretch.None)
                {
                    // A copy is needed because a transform is assigned below; assigning it onto
                    // DefiningGeometry itself would change the subclass's geometry.
                    var cloned = _renderedGeometry.CloneCurrentValue();

                    if (ReferenceEquals(_renderedGeometry, cloned))
                    {
                        // we cannot modify the cached geometry object in place
                        _renderedGeometry = cloned.Clone();
                    }
                    else
                    {
                        _renderedGeometry = cloned;
                    }

                    var transform = _renderedGeometry.Transform;
                    var computedTransform = _geometryTransform == null
                        ? Matrix.Identity
                        : _geometryTransform.Value;

                    // An existing transform is kept and applied first: in WPF's row-vector
                    // convention, A*B maps a point through A and then B.
                    if ((transform == null) || transform.Value.IsIdentity)
                    {
                        _renderedGeometry.Transform = new MatrixTransform(computedTransform);
                    }
                    else
                    {
                        _renderedGeometry.Transform = new MatrixTransform(transform.Value * computedTransform);
                    }
                }
            }
        }

        /// <summary>
        /// Overridable so subclasses can base stretching on bounds other than DefiningGeometry's
        /// own.
        /// </summary>
        internal virtual Rect GetDefiningGeometryBounds()
        {
            return DefiningGeometry.Bounds;
        }

        /// <summary>
        /// Returns the far right and bottom edges, including the pen, measured from the origin
        /// rather than the width. For example, bounds spanning 10..50 by 10..30 give a size of
        /// 50×30.
        /// </summary>
        internal virtual Size GetRenderSize()
        {
            var geometry = DefiningGeometry;
            var pen = GetPen();

            // The bounds are measured without the dash style, which is restored afterwards.
            DashStyle saveDashStyle = null;
            if (pen != null)
            {
                saveDashStyle = pen.DashStyle;
                if (saveDashStyle != null)
                {
                    pen.DashStyle = null;
                }
            }

            // With a null pen (no stroke), these are the plain geometry bounds.
            var bounds = geometry.GetRenderBounds(pen);

            if (saveDashStyle != null)
            {
                pen.DashStyle = saveDashStyle;
            }

            // An empty geometry has infinite bounds; clamp them to a zero size.
            return new Size(System.Math.Max(bounds.Right, 0.0),
                            System.Math.Max(bounds.Bottom, 0.0));
        }

        /// <summary>
        /// Same math as the overload it calls, but it discards scale and offset and leaves
        /// _geometryTransform untouched.
        /// </summary>
        internal Size GetStretchedSize(Stretch stretch,
                                       double strokeThickness,
                                       Size shapeSize,
                                       Rect definingGeometryBounds)
        {
            GetStretchedSize(stretch, strokeThickness, shapeSize, definingGeometryBounds,
                out var scaleX, out var scaleY,
                out var offsetX, out var offsetY,
                out var stretchedSize);

            return stretchedSize;
        }

        /// <summary>
        /// Example: bounds (10,20) sized 40×20, shape 100×60, stroke 4, Fill. scaleX=(100-4)/40=2.4
        /// and scaleY=(60-4)/20=2.8; offset=(2-10, 2-20)=(-8,-18). The corner (10,20) maps to
        /// (2,2), (50,40) maps to (98,58), and the result is 100×60.
        /// </summary>
        internal Size ComputeGeometryTransformAndStretchedSize(Stretch stretch,
                                                               double strokeThickness,
                                                               Size shapeSize,
                                                               Rect desiredBounds)
        {
            GetStretchedSize(stretch, strokeThickness, shapeSize, desiredBounds,
                out var scaleX, out var scaleY,
                out var offsetX, out var offsetY,
                out var stretchedSize);

            var matrix = Matrix.Identity;

            matrix.ScaleAt(scaleX, scaleY, desiredBounds.Location.X, desiredBounds.Location.Y);
            matrix.Translate(offsetX, offsetY);

            // This is a side effect: any caller, even one that only wants the size, replaces the
            // matrix used by the next render and by GeometryTransform.
            _geometryTransform = new MatrixTransform(matrix);

            // Discard the current rendered geometry
            _renderedGeometry = null;

            return stretchedSize;
        }

        /// <summary>
        /// Null when there is no stroke brush or the thickness is NaN or zero. The pen is otherwise
        /// built once and reused until a stroke or thickness change clears it.
        /// </summary>
        internal Pen GetPen()
        {
            if (IsStrokeNaNEmptyOrZero())
            {
                return null;
            }

            if (_pen == null)
            {
                var strokeThickness = 0d;

                strokeThickness = System.Math.Abs(StrokeThickness);

                _pen = new Pen();
                _pen.Thickness = strokeThickness;
                _pen.Brush = Stroke;

            }

            return _pen;
        }

        /// <summary>
        /// Scale maps the defining bounds onto the shape size minus the stroke. The offset moves
        /// the bounds' top-left to half the stroke thickness, so the stroke is not clipped at the
        /// edges.
        /// </summary>
        internal void GetStretchedSize(Stretch stretch,
                                       double strokeThickness,
                                       Size shapeSize,
                                       Rect desiredBounds,
                                       out double scaleX,
                                       out double scaleY,
                                       out double offsetX,
                                       out double offsetY,
                                       out Size stretchedSize)
        {
            if (!desiredBounds.IsEmpty)
            {
                var halfThickness = strokeThickness / 2;
                var useIdentityStretch = false;

                // The available size is the area for the shape body, which excludes stroke.
                scaleX = System.Math.Max(shapeSize.Width - strokeThickness, 0.0);
                scaleY = System.Math.Max(shapeSize.Height - strokeThickness, 0.0);

                // Note: we need to include the strokeThickness in the offset that is shifting the
                // geometry, in order to avoid clipping it
                offsetX = halfThickness - desiredBounds.Left;
                offsetY = halfThickness - desiredBounds.Top;

                // A zero-width bounds, such as a vertical line, would divide by zero. The scale
                // stays 1 instead and uniform adjustment is skipped.
                if (desiredBounds.Width > scaleX * double.Epsilon)
                {
                    scaleX /= desiredBounds.Width;
                }
                else
                {
                    scaleX = 1.0;

                    useIdentityStretch = true;
                }

                if (desiredBounds.Height > scaleY * Double.Epsilon)
                {
                    scaleY /= desiredBounds.Height;
                }
                else
                {
                    scaleY = 1.0;

                    useIdentityStretch = true;
                }

                // Uniform takes the smaller scale (2.4 and 2.8 give 2.4 on both axes). Any other
                // non-Fill value, including UniformToFill, takes the larger (2.8 on both).
                if (stretch != Stretch.Fill && !useIdentityStretch)
                {
                    if (stretch == Stretch.Uniform)
                    {
                        if (scaleY > scaleX)
                        {
                            scaleY = scaleX;
                        }
                        else
                        {
                            scaleX = scaleY;
                        }
                    }
                    else if (scaleX > scaleY)
                    {
                        scaleY = scaleX;
                    }
                    else
                    {
                        scaleX = scaleY;
                    }
                }

                // Stroke is added back, so with Fill the size equals the shape size: 40×2.4+4=100.
                stretchedSize = new Size(
                    desiredBounds.Width * scaleX + strokeThickness,
                    desiredBounds.Height * scaleY + strokeThickness);
            }
            else
            {
                // Empty bounds give identity scale, zero offset and a zero size.
                scaleX = scaleY = 1.0;
                offsetX = offsetY = 0;

                stretchedSize = new Size(0, 0);
            }
        }

        /// <summary>
        /// Zero when there is no stroke brush or the thickness is NaN or zero; otherwise the
        /// absolute value, so -3 counts as 3.
        /// </summary>
        public virtual double GetStrokeThickness()
        {
            if (IsStrokeNaNEmptyOrZero())
            {
                return 0.0D;
            }

            return System.Math.Abs(StrokeThickness);
        }

        /// <summary>
        /// These helpers unbox the argument as a double, so any other boxed type throws
        /// InvalidCastException.
        /// </summary>
        internal static bool IsValidThickness(object o)
        {
            double value = (double)o;
            return !(double.IsInfinity(value) || double.IsNaN(value));
        }

        internal static bool IsValidNonNegativeThickness(object o)
        {
            double value = (double)o;
            return !(double.IsInfinity(value) || double.IsNaN(value) || (value < 0));
        }

        internal static bool IsNotInfiniteNumber(object o)
        {
            double value = (double)o;
            return !double.IsInfinity(value);
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------

        #region Private and internal

        internal void InvalidateGeometryRendered()
        {
            // Same effect as MarkDefiningGeometryForUpdate, callable from within the assembly.
            _renderedGeometry = (Geometry)null!;

            RaisePropertyChanged(nameof(RenderedGeometry));
        }

        internal bool IsSizeNaNEmptyOrZero(Size size)
        {
            // Size.IsEmpty is true only for Size.Empty, whose width is negative infinity; NaN in
            // either dimension also counts.
            return double.IsNaN(size.Width) || double.IsNaN(size.Height) || size.IsEmpty;
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------

        #region Public properties

        /// <summary>
        /// Transform
        /// </summary>
        public virtual Transform GeometryTransform
        {
            // Returns a fresh MatrixTransform built from the stored matrix, so callers cannot
            // alter it. Before the first computation, it returns Transform.Identity.
            get
            {
                var trans = _geometryTransform;
                if (trans == null)
                {
                    return Transform.Identity;
                }

                return new MatrixTransform(trans.Value);
            }
        }

        internal bool IsStrokeNaNEmptyOrZero()
        {
            var strokeThickness = StrokeThickness;
            // A negative thickness counts as a stroke here; GetPen and GetStrokeThickness then use
            // its absolute value.
            return Stroke == null || Double.IsNaN(strokeThickness) || strokeThickness == 0;
        }

        /// <summary>
        /// Gets the rendered geometry.
        /// </summary>
        /// <value>The rendered geometry.</value>
        public virtual Geometry RenderedGeometry
        {
            get
            {
                // CacheDefiningGeometry runs first so that subclasses can refresh their geometry
                // before EnsureGeometry reads DefiningGeometry.
                CacheDefiningGeometry();
                EnsureGeometry();

                var cloned = _renderedGeometry.CloneCurrentValue();
                if ((cloned == null) || ReferenceEquals(cloned, Geometry.Empty))
                {
                    return Geometry.Empty;
                }

                // If cloning handed back the cached instance, a real frozen clone is returned, so
                // callers never hold the object whose transform EnsureGeometry assigns.
                if (ReferenceEquals(cloned, _renderedGeometry))
                {
                    // Make sure we always return non-animated clones
                    cloned = cloned.Clone();
                    cloned.Freeze();
                }

                return cloned;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the stretch.
        /// </summary>
        /// <value>The stretch.</value>
        public Stretch Stretch
        {
            get => _stretch;
            set
            {
                if (_stretch != value)
                {
                    _stretch = value;
                    // Stretch is one of the names OnPropertyChangedInternal reacts to by dropping
                    // the rendered geometry.
                    RaisePropertyChanged(nameof(Stretch));
                }
            }
        }

        #region Public methods

        /// <summary>
        /// Gets the computed margin.
        /// </summary>
        public virtual Thickness ComputedMargin => default;

        #endregion
    }
}
