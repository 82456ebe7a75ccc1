/*
 * Concrete node types that turn the model into WPF elements: containers build a Canvas from their
 * 2D children, ellipses an Ellipse, and image nodes a Rectangle. The Rectangle's empty ImageBrush
 * is filled later by the IDocumentLoader the image was registered with. Each ConvertToUIElement
 * creates its element and then calls ApplyProperties, which runs the base chain before adding
 * type-specific settings.
 */
using System.ComponentModel;
using System.Windows;
using Telranix.SolneVo.Core;
using System.IO;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telranix.SolneVo.Controls;
using System.Windows.Media.Effects;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    /// <summary>
    /// Represents a node in a <see cref="ContainerDocumentNode"/> instance.
    /// </summary>
    public class ContainerDocumentNode : Base2DDocumentNode
    {
        /// <summary>
        /// Background brush of the container.
        /// </summary>
        public Brush Background
        {
            get { return _background; }
            set { _background = value; }
        }

        private Brush _background;
        internal override System.Windows.UIElement ApplyProperties(System.Windows.UIElement element)
        {
            // The Canvas cast is taken before the base call, and the background is set only when
            // the element really is a Canvas; the brush is cloned so the element does not share
            // the model's brush.
            var canvas = element as Canvas;
            var uiElt = base.ApplyProperties(element);
            if (canvas != null)
            {
                canvas.Background = Background == null ? null : Background.CloneCurrentValue();
            }
            return uiElt;
        }
        public override System.Windows.UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Canvas canvas = new Canvas();
            // Children that are not Base2DDocumentNode are skipped; each 2D child converts itself
            // recursively with the same loader, so nested containers give nested canvases in child
            // order.
            foreach (var c in Children)
            {
                Base2DDocumentNode d = c as Base2DDocumentNode;
                if (d != null)
                {
                    var childElement = d.ConvertToUIElement(loader);
                    canvas.Children.Add(childElement);
                }
            }
            return ApplyProperties(canvas);
        }
    }
    public class EllipseDocumentNode : ShapeDocumentNode
    {
        public override System.Windows.UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Ellipse ell = new Ellipse();
            return ApplyProperties(ell);
        }
    }
    public class GroupDocumentNode : ContainerDocumentNode
    {
        #region Methods
        internal override System.Windows.UIElement ApplyProperties(System.Windows.UIElement element)
        {
            return base.ApplyProperties(element);
        }

        #endregion
    }
    /// <summary>
    /// Defines a node that displays images.
    /// </summary>
    public class ImageDocumentNode : MediaDocumentNode
    {
        #region Constructors
        public ImageDocumentNode()
        {
            // New image nodes start with MaxImageWidth 2048; the property is excluded from JSON
            // and designer serialization, so this value is not persisted.
            _maxImageWidth = 2048;
        }
        #endregion

        internal override System.Windows.UIElement ApplyProperties(UIElement element)
        {
            System.Windows.UIElement elt = base.ApplyProperties(element);
            var rect = element as Rectangle;
            if (rect != null)
            {
                // The brush is created without an ImageSource; FixedDocumentLoader.UpdateImage
                // fills it later, but only when Fill is an ImageBrush, so Fill must be set here
                // before the loader runs.
                ImageBrush brush = new ImageBrush();
                brush.Stretch = Stretch;
                brush.RelativeTransform = new MatrixTransform(BrushRelativeTransform.Value);
                rect.Fill = brush;
            }

            return elt;
        }
        public override System.Windows.UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Rectangle rect = new Rectangle
            {
                Stretch = Stretch.Fill
            };
            // With a null loader the rectangle is still built but never gets an image; the shape
            // is registered under Path before its Fill exists, so the loader must not resolve
            // images until ConvertToUIElement has returned.
            if (loader != null)
            {
                loader.AddImage(rect, Path);
            }

            return ApplyProperties(rect);
        }

        /// <summary>
        /// Reserved path names: FixedDocumentLoader.TryLoadImage never loads these from disk and
        /// reports failure unless a bitmap is already cached under the name.
        /// </summary>
        public static readonly string MainImage = "MainImage";
        public static readonly string CutOutImage = "CutOutImage";

        #region Properties
        /// <summary>
        /// Maximum width of access to the image in the node.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaxImageWidth
        {
            get { return _maxImageWidth; }
            set { _maxImageWidth = value; }
        }

        public bool IsCustom;
        private int _maxImageWidth;
        #endregion

    }
}
