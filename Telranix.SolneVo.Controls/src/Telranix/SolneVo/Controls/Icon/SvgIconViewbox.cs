/*
 * Displays an SvgIconType icon through SvgViewbox and recolours it with the Color brush. Setting
 * Icon resolves the enum to a pack URI through GetSource and assigns Source. The Source override,
 * the Icon callback and the Color callback each re-run SetBrush, so the fill follows whichever of
 * them changed last. Recolouring edits the loaded drawing objects in place, not the SVG source.
 */
using SharpVectors.Converters;
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls.Icon
{
    [Obsolete("Use CommonSvgIcon instead")]
    public class SvgIconViewbox : SvgViewbox
    {
        static SvgIconViewbox()
        {
            // Because the Source metadata is overridden, a Source set directly rather than through
            // Icon still gets the current Color applied.
            SourceProperty.OverrideMetadata(typeof(SvgIconViewbox), new FrameworkPropertyMetadata(delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                SvgIconViewbox svgIconViewbox = (SvgIconViewbox)d;
                SvgIconViewbox.SetBrush(d, svgIconViewbox.Color);
            }));
        }

        public bool PreserveSize
        {
            get
            {
                return (bool)base.GetValue(SvgIconViewbox.PreserveSizeProperty);
            }
            set
            {
                base.SetValue(SvgIconViewbox.PreserveSizeProperty, value);
            }
        }

        public SvgIconType? Icon
        {
            get
            {
                return (SvgIconType?)base.GetValue(SvgIconViewbox.IconProperty);
            }
            set
            {
                base.SetValue(SvgIconViewbox.IconProperty, value);
            }
        }

        public Brush Color
        {
            get
            {
                return (Brush)base.GetValue(SvgIconViewbox.ColorProperty);
            }
            set
            {
                base.SetValue(SvgIconViewbox.ColorProperty, value);
            }
        }

        private static void SetBrush(DependencyObject d, Brush brush)
        {
            // A null brush leaves the drawing's own colours untouched.
            if (brush == null)
            {
                return;
            }
            SvgViewbox svgViewbox = (SvgViewbox)d;
            // Only the top-level drawings are enumerated here; nested drawings are reached by
            // recursion.
            foreach (Drawing drawing in svgViewbox.DrawingCanvas.DrawObjects)
            {
                SvgIconViewbox.SetBrushSetBrush(drawing, brush);
            }
        }

        private static void SetBrushSetBrush(Drawing item, Brush brush)
        {
            // A group recurses into every child and returns without being treated as geometry
            // itself.
            DrawingGroup drawingGroup = item as DrawingGroup;
            if (drawingGroup != null)
            {
                using (DrawingCollection.Enumerator enumerator = drawingGroup.Children.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Drawing childDrawing = enumerator.Current;
                        SvgIconViewbox.SetBrushSetBrush(childDrawing, brush);
                    }
                    return;
                }
            }
            GeometryDrawing geometryDrawing = item as GeometryDrawing;
            // Only geometries that already have a fill are repainted, so unfilled shapes stay
            // unfilled and pens keep their colours.
            if (geometryDrawing != null && geometryDrawing.Brush != null)
            {
                geometryDrawing.Brush = brush;
            }
        }

        public static readonly DependencyProperty PreserveSizeProperty = DependencyProperty.Register("PreserveSize", typeof(bool), typeof(SvgIconViewbox), new PropertyMetadata(false));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(SvgIconType?), typeof(SvgIconViewbox), new PropertyMetadata(delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SvgIconViewbox svgIconViewbox = (SvgIconViewbox)d;
            SvgIconType? svgIconType = (SvgIconType?)e.NewValue;
            // A null icon clears Source, and so does an icon whose enum field has no SvgFile
            // attribute.
            svgIconViewbox.Source = ((svgIconType != null) ? svgIconType.GetValueOrDefault().GetSource() : null);
            SvgIconViewbox.SetBrush(d, svgIconViewbox.Color);
        }));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(SvgIconViewbox), new PropertyMetadata(delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SvgIconViewbox.SetBrush(d, (Brush)e.NewValue);
        }));
    }
}
