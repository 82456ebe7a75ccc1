/*
 * Stacks children vertically, docking each to the top or bottom with a gap of Spacing between
 * non-empty ones, and hides children flagged by Form.GetIsAdvanced until IsExpanded is true. Dock
 * values are read from each child, and changing one invalidates the parent panel's measure.
 * MeasureOverride adds up the heights of visible children to find the size the panel wants.
 * ArrangeOverride then places them from both edges inward and can let the final child take the
 * leftover rectangle. Hidden advanced children are still measured and arranged, but with a
 * zero-size rectangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Form panel
    /// </summary>
    public class FormPanel : Panel
    {
        /// <summary>
        /// Identifies the <see cref="LastChildFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LastChildFillProperty = DependencyProperty.Register(nameof(LastChildFill), typeof(bool), typeof(FormPanel),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the <see cref="Dock" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached(nameof(Dock), typeof(Dock), typeof(FormPanel), new FrameworkPropertyMetadata(Dock.Top, DockPropertyChanged),
            IsValidDock);

        /// <summary>
        /// Gap inserted between consecutive children that have a non-zero height; zero-height
        /// children add no gap, so empty items do not leave double spacing.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(nameof(Spacing), typeof(double), typeof(FormPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// When false, children marked advanced take no space; changing it remeasures the panel.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(FormPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets a value that determines whether the last child element within a <see cref="FormPanel" /> stretches to fill the remaining space.
        /// </summary>
        /// <returns>
        /// true, if the last element is automatically stretched to fill the remaining space; false, if the last element honors the <see cref="Dock" /> property like all other children. The default is false.
        /// </returns>
        public bool LastChildFill
        {
            get { return (bool)GetValue(LastChildFillProperty); }
            set { SetValue(LastChildFillProperty, value); }
        }

        static FormPanel()
        {
        }

        #region "Attached properties"

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Retrieves the <see cref="Dock" />.
        /// </summary>
        /// <param name="element">The element to read data from.</param>
        /// <returns>A value of <see cref="T:System.Windows.Controls.Dock" />.</returns>
        [AttachedPropertyBrowsableForChildren]
        public static Dock GetDock(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Dock)element.GetValue(DockProperty);
        }

        /// <summary>
        /// Sets the attached property <see cref="DockProperty" /> for the target element.
        /// </summary>
        /// <param name="element">The target element.</param>
        /// <param name="dock">The value to set.</param>
        public static void SetDock(UIElement element, Dock dock)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(DockProperty, dock);
        }

        private static void DockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                // Dock metadata carries no layout flags, so the parent panel is invalidated by
                // hand; elements whose visual parent is not a FormPanel are ignored.
                if (VisualTreeHelper.GetParent(element) is FormPanel parent)
                {
                    parent.InvalidateMeasure();
                }
            }
        }

        #endregion        

        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = InternalChildren;

            var parentWidth = 0d;
            var parentHeight = 0d;
            var accumulatedWidth = 0d;
            var accumulatedHeight = 0d;

            int count = children.Count;
            bool isExpandedLoc = IsExpanded;
            for (int i = 0; i < count; ++i)
            {
                var child = children[i];
                if (child != null)
                {
                    // Each child is offered only the space left after earlier children, clamped at
                    // zero so the constraint never goes negative.
                    Size sz = new Size(Math.Max(0.0, constraint.Width - accumulatedWidth), Math.Max(0.0, constraint.Height - accumulatedHeight));
                    // Hidden advanced children are measured too, so their DesiredSize is ready
                    // when IsExpanded turns true.
                    child.Measure(sz);
                    bool isAdvanced = Form.GetIsAdvanced(child);
                    // Skips the size of an advanced child while the panel is collapsed; every
                    // other child counts.
                    if (!(!isExpandedLoc && isAdvanced))
                    {
                        Size childSizeLoc = child.DesiredSize;

                        switch (GetDock(child))
                        {
                            case Dock.Left:
                            case Dock.Right:
                                parentHeight = Math.Max(parentHeight, accumulatedHeight + childSizeLoc.Height);
                                accumulatedWidth += childSizeLoc.Width;
                                break;

                            case Dock.Top:
                            case Dock.Bottom:
                                parentWidth = Math.Max(parentWidth, accumulatedWidth + childSizeLoc.Width);

                                // Example with Spacing 5 and top children of heights 20, 0 and 30:
                                // the total is 20, the zero-height child is skipped, then 20 + 5 +
                                // 30 = 55.
                                if (childSizeLoc.Height > 0.0)
                                {
                                    if (accumulatedHeight > 0.0)
                                    {
                                        accumulatedHeight += Spacing;
                                    }
                                    accumulatedHeight += childSizeLoc.Height;
                                }
                              break;
                        }
                    }
                }
            }

            // The final size is the larger of the widest row and the accumulated extents, so a
            // panel with no visible children asks for 0 by 0.
            parentWidth = Math.Max(parentWidth, accumulatedWidth);
            parentHeight = Math.Max(parentHeight, accumulatedHeight);
            return new Size(parentWidth, parentHeight);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var children = InternalChildren;

            int count = children.Count;
            // Children at or past this index skip docking; with LastChildFill true, the last child
            // keeps the full remaining rectangle computed below.
            int lastChildSlopedDockIndex = count - (LastChildFill ? 1 : 0);
            double accumulatedWidth = 0.0;
            double accumulatedHeight = 0.0;
            // Width and height used up from the right and bottom edges, kept separately so the
            // remaining rectangle shrinks from both sides.
            double accumulatedRightWidth = 0.0;
            double accumulatedBottomHeight = 0.0;
            bool isExpandedLoc = IsExpanded;

            for (int index = 0; index < count; ++index)
            {
                var child = children[index];

                if (child != null)
                {
                    bool isAdvanced = Form.GetIsAdvanced(child);
                    if(!isExpandedLoc && isAdvanced)
                    {
                        // A collapsed advanced child gets a zero-size rect at the current
                        // position, so it is still arranged but takes up no space.
                        child.Arrange(new Rect(accumulatedWidth, accumulatedHeight, 0, 0));
                        continue;
                    }

                    Size desiredSize = child.DesiredSize;
                    // Starts as the whole unused area between the space taken from the top-left
                    // and from the bottom-right; each dock case then narrows it.
                    Rect finalRect = new Rect(accumulatedWidth, accumulatedHeight, Math.Max(0.0, arrangeSize.Width - (accumulatedWidth + accumulatedRightWidth)), Math.Max(0.0, arrangeSize.Height - (accumulatedHeight + accumulatedBottomHeight)));
                    if (index < lastChildSlopedDockIndex)
                    {
                        switch (GetDock(child))
                        {
                            case Dock.Left:
                                accumulatedWidth += desiredSize.Width;
                                finalRect.Width = desiredSize.Width;
                                break;

                            case Dock.Right:
                                accumulatedRightWidth += desiredSize.Width;
                                finalRect.X = Math.Max(0.0, arrangeSize.Width - accumulatedRightWidth);
                                finalRect.Width = desiredSize.Width;
                                break;

                            case Dock.Top:
                                if (desiredSize.Height > 0.0)
                                {
                                    // Example with Spacing 5 and top children of heights 20 and
                                    // 30: the first sits at Y 0, the second at Y 25, and
                                    // accumulatedHeight ends at 55.
                                    if (accumulatedHeight > 0.0)
                                    {
                                        finalRect.Y += Spacing;
                                        accumulatedHeight += Spacing;
                                    }

                                    accumulatedHeight += desiredSize.Height;
                                }
                                // The height is set even when it is zero, so an empty child gets
                                // neither a gap nor any space.
                                finalRect.Height = desiredSize.Height;
                                break;

                            case Dock.Bottom:
                                // Bottom children stack upward. Example with arrange height 100,
                                // Spacing 5 and bottom children of heights 10 then 20: the first
                                // goes at Y 90, the second brings the total to 35 and goes at Y
                                // 65, leaving a gap of 5.
                                if (desiredSize.Height > 0.0 && accumulatedBottomHeight > 0.0)
                                {
                                    accumulatedBottomHeight += Spacing;
                                }
                                accumulatedBottomHeight += desiredSize.Height;
                                finalRect.Y = Math.Max(0.0, arrangeSize.Height - accumulatedBottomHeight);
                                finalRect.Height = desiredSize.Height;
                                break;
                        }
                    }
                    child.Arrange(finalRect);
                }
            }

            // The panel always takes the full size it is given, whatever its children used.
            return arrangeSize;
        }

        /// <summary>
        /// Validation callback for Dock: only Top and Bottom are accepted, so setting Left or Right
        /// is rejected with an exception.
        /// </summary>
        internal static bool IsValidDock(object o)
        {
            Dock dock = (Dock)o;
            return dock == Dock.Top || dock == Dock.Bottom;
        }
    }
}
