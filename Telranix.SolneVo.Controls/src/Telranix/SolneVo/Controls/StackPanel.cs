/*
 * Lays children out in a line with Spacing between the visible ones. It replaces WPF's StackPanel
 * measure and arrange only when Spacing is nonzero. Measure sums the children's sizes along the
 * orientation and takes the largest size across it. Arrange walks the same children in the same
 * order and places each at a running offset taken from its desired size. Both passes must
 * therefore skip the same collapsed children.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// StackPanel with a uniform gap (Spacing) between its visible children.
    /// </summary>
    public class StackPanel : System.Windows.Controls.StackPanel
    {
        /// <summary>
        /// AffectsMeasure makes a changed Spacing re-measure the panel, which also flips it between
        /// the base layout and the spaced layout.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
            nameof(Spacing), typeof(double), typeof(StackPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Without spacing the panel measures as WPF's StackPanel does, scrolling included.
            if (DoubleUtil.IsZero(Spacing))
            {
                return base.MeasureOverride(constraint);
            }
            bool horizontal = Orientation == Orientation.Horizontal;
            // The stacking direction is left unbounded so each child reports its natural length,
            // while the cross direction keeps the panel's limit.
            Size childConstraint = horizontal ? new Size(double.PositiveInfinity, constraint.Height) : new Size(constraint.Width, double.PositiveInfinity);
            double along = 0.0;
            double across = 0.0;
            int visible = 0;
            foreach (UIElement child in InternalChildren)
            {
                // Collapsed children are still measured before they are skipped; they report a
                // zero desired size and add no gap.
                child.Measure(childConstraint);
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                visible++;
                along += horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                across = Math.Max(across, horizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            // n visible children get n - 1 gaps, and none when visible is 0. Example: vertical
            // children of heights 20, 30 and 10 with Spacing 8 give 60 + 16 = 76.
            along += Spacing * Math.Max(0, visible - 1);
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // This test must match the one in MeasureOverride so that both passes use the same
            // layout.
            if (DoubleUtil.IsZero(Spacing))
            {
                return base.ArrangeOverride(arrangeSize);
            }
            bool horizontal = Orientation == Orientation.Horizontal;
            double offset = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                if (horizontal)
                {
                    // Each child gets its desired length along the line and the full cross extent.
                    // The offset advances by that length plus Spacing, so in the measure example
                    // the tops fall at 0, 28 and 66.
                    child.Arrange(new Rect(offset, 0.0, child.DesiredSize.Width, arrangeSize.Height));
                    offset += child.DesiredSize.Width + Spacing;
                }
                else
                {
                    child.Arrange(new Rect(0.0, offset, arrangeSize.Width, child.DesiredSize.Height));
                    offset += child.DesiredSize.Height + Spacing;
                }
            }
            // The whole arrange size is returned, even when the children need less.
            return arrangeSize;
        }
    }
}
