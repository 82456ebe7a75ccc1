/*
 * Turns a line shape node into a WPF Line whose endpoints span the node's Width and Height. The
 * line is padded by half the stroke thickness so its caps stay visible, and its transform is then
 * shifted so the padding does not move the line on the page.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class LineDocumentNode : ShapeDocumentNode
    {

        public LineDocumentNode()
	    {
	    }



        internal override UIElement ApplyProperties(UIElement element)
        {
            // The cast comes before the base call so the line-specific settings are applied only
            // when the element really is a Line.
            Line line = element as Line;

            UIElement appliedElement = base.ApplyProperties(element);

            if (line != null)
            {
                // CloneCurrentValue gives the element its own copy of the brush, so later changes
                // to one do not reach the other.
                line.Stroke = this.Stroke == null ? null : this.Stroke.CloneCurrentValue();
                line.StrokeThickness = this.StrokeThickness;

                // Make sure line arrow and corners are visible

                var marg = this.Stroke == null ? 0.0 : this.StrokeThickness * 0.5;

                // Set local line points 

                line.X1 = marg;
                line.Y1 = marg;
                // Example: Width 100, Height 50 and thickness 4 give marg 2 and endpoints (2,2) to
                // (102,52).
                line.X2 = this.Width + marg;
                line.Y2 = this.Height + marg;

                // Adjust line size due to points offset

                line.Width += marg * 2.0;
                line.Height += marg * 2.0;

                // Define line brush space

                line.Stretch = System.Windows.Media.Stretch.None;

                // Corrects Transform (position)

                var rect1 = new Rect(0, 0, this.Width, this.Height);
                var rect2 = new Rect(0, 0, line.Width, line.Height);

                // c1 is the pivot of the unpadded box after the node's transform; c2 below is the
                // same pivot computed with the node's size grown by the padding, and the size is
                // put back right after.
                var c1 = this.GetEffectiveRenderTransform().Transform(rect1.Center(RenderTransformOrigin));

                this.Width += marg * 2.0;
                this.Height += marg * 2.0;

                var c2 = this.GetEffectiveRenderTransform().Transform(rect2.Center(RenderTransformOrigin));

                this.Width -= marg * 2.0;
                this.Height -= marg * 2.0;

                // Adding c1 - c2 to the translation cancels the shift that the enlarged box would
                // cause, so the line stays where the unpadded node placed it.
                var v = c1 - c2;

                var t = TransformHelper.ConvertToCompositeTransform(line.RenderTransform);
                t.TranslationX += v.X;
                t.TranslationY += v.Y;
                line.RenderTransform = new MatrixTransform(t.Value);
            }

            return appliedElement;
        }


        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Line generateElement = new Line();

            return ApplyProperties(generateElement);
        }

    }
}
