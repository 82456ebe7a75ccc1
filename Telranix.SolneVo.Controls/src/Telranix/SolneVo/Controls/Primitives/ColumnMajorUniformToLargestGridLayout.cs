/*
 * Sizes every cell to the widest and the tallest child found while measuring, picks a column
 * count, derives the row count from it, and stores the cell size and row count for arrange.
 * Arrange fills column by column: child i goes to column i / rows, row i % rows. It depends on the
 * fields from the last measure.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls.Primitives
{
    /// <summary>
    /// Panel that gives every child a cell the size of the largest child and fills the cells
    /// column by column (top to bottom, then the next column).
    /// </summary>
    public class ColumnMajorUniformToLargestGridLayout : Panel
    {
        public static readonly DependencyProperty MaxColumnsProperty = DependencyProperty.Register(
            nameof(MaxColumns), typeof(int), typeof(ColumnMajorUniformToLargestGridLayout), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ColumnSpacingProperty = DependencyProperty.Register(
            nameof(ColumnSpacing), typeof(double), typeof(ColumnMajorUniformToLargestGridLayout), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register(
            nameof(RowSpacing), typeof(double), typeof(ColumnMajorUniformToLargestGridLayout), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        private Size _largest;
        private int _rows;

        /// <summary>
        /// Most columns used; 0 means as many as the width allows.
        /// </summary>
        public int MaxColumns
        {
            get => (int)GetValue(MaxColumnsProperty);
            set => SetValue(MaxColumnsProperty, value);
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
            double width = 0.0;
            double height = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                // Children get the panel's whole available size, not a cell, so the largest one
                // decides the cell.
                child.Measure(availableSize);
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            _largest = new Size(width, height);

            int count = InternalChildren.Count;
            if (count == 0)
            {
                _rows = 0;
                return new Size();
            }
            int columns = MaxColumns > 0 ? Math.Min(MaxColumns, count) : count;
            // The set count gives way when the width cannot hold that many columns.
            if (!double.IsInfinity(availableSize.Width) && width + ColumnSpacing > 0)
            {
                // Example: width 250, spacing 10, cell 80 gives 260 / 90 = 2.9, so 2 columns;
                // Math.Max keeps one column even when a child is wider than the panel.
                int fit = (int)((availableSize.Width + ColumnSpacing) / (width + ColumnSpacing));
                columns = Math.Max(1, Math.Min(columns, fit));
            }
            // Rows come from the columns, then columns are cut back to the fewest those rows need:
            // 5 children in 4 columns give 2 rows, then 3 columns, so no column stays empty.
            _rows = (count + columns - 1) / columns;
            columns = (count + _rows - 1) / _rows;
            return new Size(columns * width + (columns - 1) * ColumnSpacing, _rows * height + (_rows - 1) * RowSpacing);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // _rows is 0 before any measure or with no children; Math.Max avoids dividing by zero.
            // Example with 2 rows: child 3 goes to column 1, row 1.
            int rows = Math.Max(1, _rows);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int column = i / rows;
                int row = i % rows;
                InternalChildren[i].Arrange(new Rect(column * (_largest.Width + ColumnSpacing), row * (_largest.Height + RowSpacing), _largest.Width, _largest.Height));
            }
            return finalSize;
        }
    }
}
