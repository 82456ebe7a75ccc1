using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Globalization;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Represents item in FormGroup.
    /// </summary>
    public class FormGroupItem : ContentControl
    {

        /// <summary>
        /// Initializes static members of the <see cref="FormGroupItem"/> class.
        /// </summary>
        static FormGroupItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                 typeof(FormGroupItem),
                 new FrameworkPropertyMetadata(typeof(FormGroupItem)));
        }
    }

    /// <summary>
    /// Represents a group in a FormSection.
    /// </summary>
    public class FormGroup : HeaderedItemsControl
    {
        private Grid rootGrid = new Grid();

        /// <summary>
        /// One converter instance is shared by every FormGroup. That works because Convert keeps no
        /// state between calls.
        /// </summary>
        private static ColumnSpacingToThicknessConverter converter = new ColumnSpacingToThicknessConverter();

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                nameof(CornerRadius),
                typeof(CornerRadius),
                typeof(FormGroup),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Gets or sets corner radius
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Initializes static members of the <see cref="FormGroup"/> class.
        /// </summary>
        static FormGroup()
        {
            TitleProperty =
                DependencyProperty.Register(
                    nameof(Title),
                    typeof(object),
                    typeof(FormGroup),
                    new PropertyMetadata(null));

            TitleTemplateProperty =
                DependencyProperty.Register(
                    nameof(TitleTemplate),
                    typeof(DataTemplate),
                    typeof(FormGroup),
                    new PropertyMetadata(null));

            HeaderPositionProperty =
                DependencyProperty.Register(
                    nameof(HeaderPosition),
                    typeof(FormGroupHeaderPosition),
                    typeof(FormGroup),
                    new PropertyMetadata(FormGroupHeaderPosition.Top));

            SpacingProperty =
                DependencyProperty.Register(
                    nameof(Spacing),
                    typeof(double),
                    typeof(FormGroup),
                    new PropertyMetadata(0.0, (d, e) => ((FormGroup)d).OnSpacingChanged()));

            ColumnsProperty =
                DependencyProperty.Register(
                    nameof(Columns),
                    typeof(string),
                    typeof(FormGroup),
                    new PropertyMetadata(null, (d, e) => ((FormGroup)d).OnColumnsChanged()));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FormGroup),
                new FrameworkPropertyMetadata(typeof(FormGroup)));

            // AlternationIndex sets each item's Grid.Column, so this count is the number of
            // distinct column indexes. The 101st item gets index 0 again and lands back in the
            // first column.
            AlternationCountProperty.OverrideMetadata(
                typeof(FormGroup),
                new FrameworkPropertyMetadata(100));
        }


        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public object Title
        {
            get
            {
                return GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }


        /// <summary>
        /// Identifies the TitleTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleTemplateProperty;

        /// <summary>
        /// Gets or sets the title template.
        /// </summary>
        public DataTemplate TitleTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TitleTemplateProperty);
            }
            set
            {
                SetValue(TitleTemplateProperty, value);
            }
        }


        /// <summary>
        /// Identifies the HeaderPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderPositionProperty;

        /// <summary>
        /// Gets or sets the position of the header to the content section.
        /// </summary>
        public FormGroupHeaderPosition HeaderPosition
        {
            get => (FormGroupHeaderPosition)GetValue(HeaderPositionProperty);
            set => SetValue(HeaderPositionProperty, value);
        }


        /// <summary>
        /// Determines whether the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">Specified item.</param>
        /// <returns>
        ///   <c>true</c> if the specified item is (or is eligible to be) its own container; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A FormGroupItem placed directly in Items is used as it is; anything else is wrapped
            // in a new FormGroupItem.
            return item is FormGroupItem;
        }


        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>
        /// The element that is used to display the respective item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FormGroupItem();
        }


        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is FormGroupItem formGroupItem)
            {
                // Each item gets half the Spacing as a left and right margin. With Spacing 10 that
                // is 5 on each side, so two neighbouring items end up 10 apart.
                formGroupItem.SetBinding(MarginProperty,
                    new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath(nameof(Spacing)),
                        Converter = converter
                    });
                // The column comes from the item's alternation index, so items fill columns in
                // order: the first goes to column 0, the second to column 1, and so on.
                formGroupItem.SetBinding(Grid.ColumnProperty,
                    new Binding()
                    {
                        Source = formGroupItem,
                        Path = new PropertyPath(ItemsControl.AlternationIndexProperty)
                    });
            }
        }


        /// <summary>
        /// Identifies the Spacing dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty;

        /// <summary>
        /// Gets or sets the spacing between each child stacked by the FormPanel.
        /// </summary>
        public double Spacing
        {
            get
            {
                return (double)GetValue(SpacingProperty);
            }
            set
            {
                SetValue(SpacingProperty, value);
            }
        }


        /// <summary>
        /// Identifies the Columns dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty;

        /// <summary>
        /// Gets or sets the columns definition of the group.
        /// </summary>
        public string Columns
        {
            get => (string)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }


        /// <summary>
        /// Applies the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part may be missing, and then rootGrid is null. Every later use checks
            // for null before touching it.
            rootGrid = GetTemplateChild("RootGrid") as Grid;

            // Both steps run again after a template is applied, because changes made before that
            // found no grid to update.
            OnSpacingChanged();
            OnColumnsChanged();
        }


        /// <summary>
        /// Called when <see cref="SpacingProperty"/> changed.
        /// </summary>
        private void OnSpacingChanged()
        {
            if (rootGrid != null)
            {
                // ConverterParameter -1 gives the grid negative margins that exactly cancel the
                // outer half-spacing of the first and last items. With Spacing 10 the grid gets -5
                // on each side, so the items sit flush with the group edges.
                rootGrid.SetBinding(MarginProperty,
                    new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath(nameof(Spacing)),
                        Converter = converter,
                        ConverterParameter = -1
                    });
            }
        }


        /// <summary>
        /// Called when items changed.
        /// </summary>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Column definitions depend on how many items there are, so they are rebuilt whenever
            // the items change.
            OnColumnsChanged();
        }

        /// <summary>
        /// Called when <see cref="ColumnsProperty"/> changed.
        /// </summary>
        private void OnColumnsChanged()
        {
            var rootGrid = this.rootGrid;

            if (rootGrid != null)
            {
                // Columns are rebuilt from scratch each time so none are left over from an earlier
                // layout.
                rootGrid.ColumnDefinitions.Clear();

                var itemCount = Items.Count;
                var columns = string.IsNullOrEmpty(Columns) ? new string[0] : Columns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // A list with more than one entry is read as explicit widths in invariant culture,
                // for example "Auto,2*,100". The item count is ignored in this case.
                if (columns.Length > 1)
                {
                    var cvt = new GridLengthConverter();
                    foreach (var column in columns)
                    {
                        rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)cvt.ConvertFromInvariantString(column) });
                    }
                }
                else
                {
                    if (columns.Length == 1)
                    {
                        // With "Auto" or "Stack", each item gets an Auto column and a final star
                        // column takes up the space that is left. For 3 items that makes 3 Auto
                        // columns and 1 star column.
                        if (columns[0] == "Auto" || columns[0] == "Stack")
                        {
                            for (var i = 0; i < itemCount; i++)
                            {
                                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                            }
                            rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
                            return;
                        }
                    }

                    // A single number sets a minimum number of equal star columns. "4" with 2
                    // items gives 4 columns, and the same "4" with 6 items gives 6.
                    if (columns.Length == 1 && int.TryParse(columns[0], out var columnCount))
                    {
                        itemCount = Math.Max(itemCount, columnCount);
                    }

                    // With no Columns value, or a single value that is neither a number nor a
                    // keyword, there is one star column per item. With no items, no columns are
                    // added.
                    for (var i = 0; i < itemCount; i++)
                    {
                        rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
                    }
                }

            }
        }


        public class ColumnSpacingToThicknessConverter : IValueConverter
        {
            /// <summary>
            /// The value is cut to a whole number before it is split, and any odd pixel goes to the
            /// right. Spacing 7.8 becomes 7, which gives left 3 and right 4.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var spacing = (double)value;
                var left = (int)spacing / 2;
                var right = (int)spacing - left;

                // An int parameter scales both sides. The grid passes -1 to get the negative
                // offset, and items pass no parameter.
                if (parameter is int factor)
                {
                    left *= factor;
                    right *= factor;
                }
                return new Thickness(left, 0, right, 0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The binding only runs from source to target, so converting back is not
                // supported.
                throw new NotSupportedException();
            }
        }
    }
}
