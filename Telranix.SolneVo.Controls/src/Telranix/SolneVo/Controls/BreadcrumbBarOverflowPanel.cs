/*
 * Lays out the items of a BreadcrumbBar that did not fit on the main toolbar panel.
 * MeasureOverride first lines its children up with the overflow-flagged, non-Separator items of
 * the main BreadcrumbBarPanel. It then measures them and packs them into rows no wider than the
 * widest child, capped at the available width. ArrangeOverride stacks the children one per row,
 * from the last child at the top down to the first, each as wide as the panel or wider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using App.Metadata;

namespace Telranix.SolneVo.Controls
{
    public class BreadcrumbBarOverflowPanel : ToolBarOverflowPanel
    {
        /// <summary>
        /// Running size of the row being packed during measure.
        /// </summary>
        private Size _lastDesiredSize;
        private double _maximumChildWidth;

        protected override Size MeasureOverride(Size constraint)
        {
            Size panelSize = new Size();
            _lastDesiredSize = new Size();
            _maximumChildWidth = 0;

            var children = InternalChildren;
            var nCountChildren = children.Count;

            //Fix 53444
            var mainPanel = ReflectionHelper.GetBasePropertyValueAs<BreadcrumbBarPanel>(this, "ToolBarPanel");
            if (mainPanel != null)
            {
                var generatedItems = mainPanel.GeneratedItemsCollection;
                var nCountGenItems = generatedItems?.Count ?? 0;
                
                int iCurInsertIndex = 0;
                for (int iCurGenItemIndex = 0; iCurGenItemIndex < nCountGenItems; ++iCurGenItemIndex)
                {
                    var element = generatedItems[iCurGenItemIndex];
                    if (null != element && ToolBar.GetIsOverflowItem(element) && !(element is Separator))
                    {
                        if (iCurInsertIndex < nCountChildren)
                        {
                            // Each overflow item must sit at the next insert position; on a
                            // mismatch it is inserted there, so later children shift along and
                            // none are removed.
                            if ( !ReferenceEquals( children[iCurInsertIndex], element))
                            {
                                children.Insert(iCurInsertIndex, element);
                                ++nCountChildren;
                            }
                        }
                        else
                        {
                            children.Add(element);
                            ++nCountChildren;
                        }
                        ++iCurInsertIndex;
                    }
                }
            }
            //Fix 53444
            


            for (int i = 0; i < nCountChildren; ++i)
            {
                UIElement child = children[i];
                child.Measure(constraint);
                Size desiredSize = child.DesiredSize;
                if (DoubleUtil.GreaterThan(desiredSize.Width, _maximumChildWidth))
                {
                    _maximumChildWidth = desiredSize.Width;
                }
            }

            // Rows can be no wider than the constraint, even if a child is wider.
            _maximumChildWidth = Math.Min(_maximumChildWidth, constraint.Width);

            for (int i = 0; i < children.Count; ++i)
            {
                Size desiredSize = children[i].DesiredSize;

                // Example: with a maximum of 100 and children 60, 30 and 50 wide, each 20 high, 60
                // and 30 share a row of 90 and 50 starts a second row, giving 90 by 40.
                if (DoubleUtil.GreaterThan(_lastDesiredSize.Width + desiredSize.Width, _maximumChildWidth))
                {
                    panelSize.Width = Math.Max(_lastDesiredSize.Width, panelSize.Width);
                    panelSize.Height += _lastDesiredSize.Height;
                    _lastDesiredSize = desiredSize;
                    // A child wider than the row limit takes a row of its own, and the next child
                    // starts a fresh row.
                    if (DoubleUtil.GreaterThan(desiredSize.Width, _maximumChildWidth))
                    {
                        panelSize.Width = Math.Max(desiredSize.Width, panelSize.Width);
                        panelSize.Height += desiredSize.Height;
                        _lastDesiredSize = new Size();
                    }
                }
                else
                {
                    _lastDesiredSize.Width += desiredSize.Width;
                    _lastDesiredSize.Height = Math.Max(desiredSize.Height, _lastDesiredSize.Height);
                }


            }
            // Closes the last open row.
            panelSize.Width = Math.Max(_lastDesiredSize.Width, panelSize.Width);
            panelSize.Height += _lastDesiredSize.Height;
            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var children = InternalChildren;
            var drawingRect = new Rect(arrangeSize);
            double offset = 0;

            // Arrange and Position Each Child
            int i = children.Count;
            // Works backward, so the last child is placed at the top and each child's Y grows by
            // the height of the one placed before it; for example, B (30 high) after A goes at Y 0
            // and A at Y 30.
            while (i-- > 0)
            {
                UIElement ui = (UIElement)children[i];
                if (ui != null)
                {
                    drawingRect.Y += offset;
                    offset = drawingRect.Height = ui.DesiredSize.Height;
                    drawingRect.Width = Math.Max(arrangeSize.Width, ui.DesiredSize.Width);
                    ui.Arrange(drawingRect);
                }
            }
            return arrangeSize;
        }
    }
}
