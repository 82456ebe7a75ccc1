/*
 * Wraps a 2D document node (text, shape or image) so bindings and manipulation tools can read and
 * edit its size, opacity and transform, and works out the geometry those tools need. Most setters
 * write straight to the node and raise a change notification only when the value differs. The node
 * stores the render transform as a composite of translation, scale, skew and rotation. The matrix
 * helpers apply it about the render transform origin and chain it up through parent elements to
 * reach root coordinates. Local bounds always start at (0,0) and use the element's Width and
 * Height.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    public class Base2DElement : SceneElementEx, ISurfaceElement
    {
        public override bool IsWritable => true;

        /// <remarks>
        /// We redeclare this on the base 2D element so we can override it
        /// for non-image elements further down the chain.
        /// </remarks>
        public bool IsLocked
        {
            get => base.IsLocked;
            set => base.IsLocked = value;
        }

        /// <summary>
        /// Only elements attached under a parent node can be locked or hidden, so the root element
        /// can do neither.
        /// </summary>
        public override bool CanLock => ParentNode != null;
        public override bool CanHide => ParentNode != null;
        public override bool IsVisuallySelectable => IsSelectable;

        /// <remarks>
        /// For 2D elements (text, shape, image), their visibility is defined
        /// with hierarchy, that is a child element is not visible if one of
        /// its parents is not visible.
        /// </remarks>
        public override bool IsVisibleOnArtboard
        {
            get
            {
                // Walks up the parent chain recursively: the element shows only if it and each
                // ancestor are visible, so a visible text inside a hidden group reports false.
                var result = IsVisible;

                if (ParentNode != null)
                {
                    result = result && ParentNode.IsVisibleOnArtboard;
                }

                return result;
            }
        }

        private bool _shouldConstrainAspectRatio = false;
        public bool ShouldConstrainAspectRatio
        {
            get { return _shouldConstrainAspectRatio; }
            set
            {
                _shouldConstrainAspectRatio = value;
            }
        }

        /// <summary>
        /// Null when the document node is not a Base2DDocumentNode; the properties below
        /// dereference it without a check, so elements of this type rely on having such a node.
        /// </summary>
        protected Base2DDocumentNode Base2DDocumentNode => DocumentNode as Base2DDocumentNode;

        [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Integer, Header = "Property_Opacity", ToolTip = "Property_Opacity", Icon = "DarkTheme24Regular", StringTable = typeof(StringTable), MinValue = 0.0, MaxValue = 1.0, DefaultValue = 1.0, AutoToolTipFormat = "P0", Priority = -1)]
        public double Opacity
        {
            get
            {
                return Base2DDocumentNode.Opacity;
            }
            set
            {
                // Comparing before writing keeps redundant assignments from raising Opacity
                // notifications; the same pattern guards Width, Height and most setters below.
                if (Base2DDocumentNode.Opacity != value)
                {
                    Base2DDocumentNode.Opacity = value;
                    RaisePropertyChanged("Opacity");
                }
            }
        }

        public double Width
        {
            get { return Base2DDocumentNode.Width; }
            set
            {
                if (Base2DDocumentNode.Width != value)
                {
                    Base2DDocumentNode.Width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }
        public double Height
        {
            get { return Base2DDocumentNode.Height; }
            set
            {
                if (Base2DDocumentNode.Height != value)
                {
                    Base2DDocumentNode.Height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

        public Point RenderTransformOrigin
        {
            get { return Base2DDocumentNode.RenderTransformOrigin; }
            set
            {
                if (Base2DDocumentNode.RenderTransformOrigin != value)
                {
                    Base2DDocumentNode.RenderTransformOrigin = value;
                    RaisePropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public Transform RenderTransform
        {
            // Returns a fresh MatrixTransform snapshot of the stored composite transform, so
            // changing the returned object does not alter the node; assign through the setter
            // instead.
            get { return new MatrixTransform(Base2DDocumentNode.RenderTransform.Value); }
            set
            {
                // The incoming transform is converted to the node's composite form before it is
                // stored, and a notification is raised even if the value is unchanged.
                Base2DDocumentNode.RenderTransform = TransformHelper.ConvertToCompositeTransform(value);
                RaisePropertyChanged("RenderTransform");
            }
        }

        public double RenderTransformOriginX
        {
            get { return Base2DDocumentNode.RenderTransformOrigin.X; }
            set
            {
                // Only the X component changes: a new Point is built with the current Y, and
                // listeners are notified under RenderTransformOrigin rather than an X-specific
                // name.
                if (Base2DDocumentNode.RenderTransformOrigin.X != value)
                {
                    Base2DDocumentNode.RenderTransformOrigin = new System.Windows.Point(value, Base2DDocumentNode.RenderTransformOrigin.Y);
                    RaisePropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public double RenderTransformOriginY
        {
            get { return Base2DDocumentNode.RenderTransformOrigin.Y; }
            set
            {
                if (Base2DDocumentNode.RenderTransformOrigin.Y != value)
                {
                    Base2DDocumentNode.RenderTransformOrigin = new System.Windows.Point(Base2DDocumentNode.RenderTransformOrigin.X, value);
                    RaisePropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public double TranslationX
        {
            get { return Base2DDocumentNode.RenderTransform.TranslationX; }
            set
            {
                // The component setters from here to Rotation edit the node's composite transform
                // in place and report it as a RenderTransform change, so bindings to the whole
                // transform re-read it.
                if (Base2DDocumentNode.RenderTransform.TranslationX != value)
                {
                    Base2DDocumentNode.RenderTransform.TranslationX = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double TranslationY
        {
            get { return Base2DDocumentNode.RenderTransform.TranslationY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.TranslationY != value)
                {
                    Base2DDocumentNode.RenderTransform.TranslationY = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double ScaleX
        {
            get { return Base2DDocumentNode.RenderTransform.ScaleX; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.ScaleX != value)
                {
                    Base2DDocumentNode.RenderTransform.ScaleX = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double ScaleY
        {
            get { return Base2DDocumentNode.RenderTransform.ScaleY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.ScaleY != value)
                {
                    Base2DDocumentNode.RenderTransform.ScaleY = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double SkewX
        {
            get { return Base2DDocumentNode.RenderTransform.SkewX; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.SkewX != value)
                {
                    Base2DDocumentNode.RenderTransform.SkewX = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double SkewY
        {
            get { return Base2DDocumentNode.RenderTransform.SkewY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.SkewY != value)
                {
                    Base2DDocumentNode.RenderTransform.SkewY = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public double Rotation
        {
            get { return Base2DDocumentNode.RenderTransform.RotationAngle; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.RotationAngle != value)
                {
                    Base2DDocumentNode.RenderTransform.RotationAngle = value;
                    RaisePropertyChanged("RenderTransform");
                }
            }
        }

        public Rect GetBounds()
        {
            // Local bounds always start at the origin, e.g. Width 100 and Height 50 give
            // (0,0,100,50); the transform, not the bounds, carries the position.
            return new Rect(0, 0, Width, Height);
        }

        public Rect GetChildRect()
        {
            return GetBoundsInParent();
        }

        public System.Windows.Media.Matrix GetEffectiveRenderTransform()
        {
            // WPF matrices act on row vectors, so a prepended step runs first and an appended step
            // runs last: points are shifted so the origin sits at (0,0), transformed, then shifted
            // back. With bounds 100x50 and origin (0.5,0.5) the pivot is (50,25), so a rotation
            // turns the element about its center rather than its top-left corner.
            var result = RenderTransform.Value;

            var relativeOriginPoint = GetRenderTransformOriginInElementCoordinates();
            result.TranslatePrepend(-relativeOriginPoint.X, -relativeOriginPoint.Y);
            result.Translate(relativeOriginPoint.X, relativeOriginPoint.Y);

            return result;
        }

        /// <summary>
        /// The render transform as stored, or with includeOrigin the transform about the render
        /// transform origin.
        /// </summary>
        public Transform GetComputedRenderTransform(bool includeOrigin)
        {
            return includeOrigin ? new MatrixTransform(GetEffectiveRenderTransform()) : RenderTransform;
        }

        public System.Windows.Media.Matrix GetTransformFromParent()
        {
            var result = GetEffectiveRenderTransform();
            // Inverting gives the mapping from parent coordinates back into element coordinates;
            // Matrix.Invert throws when the transform is singular, e.g. with a scale of zero.
            result.Invert();
            return result;
        }

        /// <summary>
        /// Converts the RenderTransformOrigin from element into coordinates
        /// that we will need to use throughout the element manipulation
        /// process.
        /// </summary>
        public Point GetRenderTransformOriginInElementCoordinates()
        {
            var bounds = GetBounds();
            // RenderTransformOrigin is a fraction of the size, so (0.5,0.5) on a 100x50 element
            // becomes the point (50,25).
            var result = bounds.RelativePoint(RenderTransformOrigin);
            return result;
        }

        public Rect GetBoundsInParent()
        {
            var localBounds = GetBounds();
            var transformToParent = new MatrixTransform(GetEffectiveRenderTransform());
            // TransformBounds returns the axis-aligned box around the transformed rectangle: the
            // 100x50 element rotated 90 degrees about its center covers x 25 to 75 and y -25 to 75
            // in the parent.
            var bounds = transformToParent.TransformBounds(localBounds);

            return bounds;
        }

        /// <remarks>
        /// Reminder: WPF matrices are transposed in respect to the standard mathematical notation.
        ///
        /// It means that this transform maps vectors through M x V.
        /// e.g. a simple point translation by (Tx, Ty) is represented as
        ///      (1, 0, Tx,
        ///       0, 1, Ty,
        ///       0, 0, 1)
        /// </remarks>
        public System.Windows.Media.Matrix GetTransformToRoot()
        {
            var result= GetEffectiveRenderTransform();

            if (ParentNode is Base2DElement parent)
            {
                // Multiplying on the right appends the parent's transform after the element's own,
                // so points pass through the element, then the parent, then the grandparent and
                // onward; recursion stops at the first parent that is not a Base2DElement.
                result *= parent.GetTransformToRoot();
            }

            return result;
        }

        public System.Windows.Media.Matrix GetTransformFromRoot()
        {
            // The inverse maps root coordinates into this element's local space; like
            // GetTransformFromParent, it throws if the combined transform of the chain is
            // singular.
            var result = GetTransformToRoot();
            result.Invert();
            return result;
        }

        /// <summary>
        /// Specifies if the image is a cutout placeholder image or not.
        /// </summary>
        public bool IsCutoutPlaceholder
        {
            get { return Base2DDocumentNode.IsCutoutPlaceholder; }
            set
            {
                if (Base2DDocumentNode.IsCutoutPlaceholder != value)
                {
                    Base2DDocumentNode.IsCutoutPlaceholder = value;
                    RaisePropertyChanged("IsCutoutPlaceholder");
                }
            }
        }
    }
}
