/*
 * Places children in equal cells set out in lines. MeasureOverride measures every child, settles
 * one cell size and the number of cells per line and keeps both in fields; ArrangeOverride then
 * puts child i in line i / perLine at position i % perLine. Vertical lines are rows filled left to
 * right and stacked downward; Horizontal lines are columns filled top to bottom. Arrange uses only
 * what the last measure stored.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Panel that lays its children out in cells of one size, wrapping after
    /// MaximumRowsOrColumns cells (or when space runs out) along Orientation.
    /// </summary>
    public class ItemsWrapGrid : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(ItemsWrapGrid), new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty MaximumRowsOrColumnsProperty = DependencyProperty.Register(
            nameof(MaximumRowsOrColumns), typeof(int), typeof(ItemsWrapGrid), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty AreItemsSquareProperty = DependencyProperty.Register(
            nameof(AreItemsSquare), typeof(bool), typeof(ItemsWrapGrid), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ColumnSpacingProperty = DependencyProperty.Register(
            nameof(ColumnSpacing), typeof(double), typeof(ItemsWrapGrid), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register(
            nameof(RowSpacing), typeof(double), typeof(ItemsWrapGrid), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private Size _cellSize;
        /// <summary>
        /// Cells per line from the last measure; it is 0 until a measure has run, which is why
        /// arrange raises it to at least 1.
        /// </summary>
        private int _perLine;

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Cells per row (Vertical: items fill rows of this many columns) or per column
        /// (Horizontal); 0 or less means as many as fit.
        /// </summary>
        public int MaximumRowsOrColumns
        {
            get => (int)GetValue(MaximumRowsOrColumnsProperty);
            set => SetValue(MaximumRowsOrColumnsProperty, value);
        }

        public bool AreItemsSquare
        {
            get => (bool)GetValue(AreItemsSquareProperty);
            set => SetValue(AreItemsSquareProperty, value);
        }

        public double ColumnSpacing
        {
            get => (double)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        public double RowSpacing
        {
            get => (double)GetValue(RowSpacingProperty);
            set => SetValue(RowSpacingProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool vertical = Orientation == Orientation.Vertical;
            double available = vertical ? availableSize.Width : availableSize.Height;
            double spacing = vertical ? ColumnSpacing : RowSpacing;
            int max = MaximumRowsOrColumns;

            // With a fixed count and a known extent, cells share the extent; otherwise each child
            // sizes itself and the largest one sets the cell.
            double cellExtent = double.PositiveInfinity;
            if (max > 0 && !double.IsInfinity(available))
            {
                // Example: available 300, spacing 10, max 3 gives (300 - 2 * 10) / 3 = 93.33; this
                // share later replaces the measured size along the line, and Math.Max keeps it
                // from going negative.
                cellExtent = Math.Max(0.0, (available - spacing * (max - 1)) / max);
            }
            Size childAvailable = vertical ? new Size(cellExtent, double.PositiveInfinity) : new Size(double.PositiveInfinity, cellExtent);

            double width = 0.0;
            double height = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childAvailable);
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            if (!double.IsInfinity(cellExtent))
            {
                if (vertical) width = cellExtent; else height = cellExtent;
            }
            if (AreItemsSquare)
            {
                // Square cells take the share when there is one, else the larger side of the
                // biggest child: widest 80 and tallest 40 give 80 by 80.
                double side = !double.IsInfinity(cellExtent) ? cellExtent : Math.Max(width, height);
                width = height = side;
            }
            _cellSize = new Size(width, height);

            double cellAlong = vertical ? width : height;
            int perLine = max > 0 ? max : 1;
            // Without a fixed count, cells are fitted with one spacing fewer than cells: 300
            // available, spacing 10, cell 90 gives 310 / 100 = 3.1, so 3; the result is at least
            // 1, and stays 1 when the extent is infinite.
            if (max <= 0 && !double.IsInfinity(available) && cellAlong + spacing > 0)
            {
                perLine = Math.Max(1, (int)((available + spacing) / (cellAlong + spacing)));
            }
            _perLine = perLine;

            int count = InternalChildren.Count;
            // Ceiling division: 7 children at 3 per line need 3 lines; no children give 0 lines
            // and a zero size.
            int lines = count == 0 ? 0 : (count + perLine - 1) / perLine;
            int inLine = Math.Min(count, perLine);
            // The fullest line sets the extent along lines. ColumnSpacing always sits between
            // columns and RowSpacing between rows in both orientations, matching the offsets in
            // arrange.
            double w = vertical ? inLine * width + Math.Max(0, inLine - 1) * ColumnSpacing : lines * width + Math.Max(0, lines - 1) * ColumnSpacing;
            double h = vertical ? lines * height + Math.Max(0, lines - 1) * RowSpacing : inLine * height + Math.Max(0, inLine - 1) * RowSpacing;
            return new Size(w, h);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int perLine = Math.Max(1, _perLine);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int line = i / perLine;
                int index = i % perLine;
                // Example, Vertical with 3 per line: child 4 is at index 1 of the second line, so
                // column 1, row 1, placed at x = cell width + ColumnSpacing, y = cell height +
                // RowSpacing. Horizontal swaps index and line.
                int column = vertical ? index : line;
                int row = vertical ? line : index;
                double x = column * (_cellSize.Width + ColumnSpacing);
                double y = row * (_cellSize.Height + RowSpacing);
                InternalChildren[i].Arrange(new Rect(new Point(x, y), _cellSize));
            }
            return finalSize;
        }
    }
}
