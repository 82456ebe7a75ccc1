/*
 * A ContentPresenter for a GridViewItem template that draws the selection border and clips its
 * content to a rounded rectangle. When it joins a visual parent, it subscribes to the templated
 * GridViewItem's SizeChanged, Selected and Unselected events, and each of them recomputes the clip
 * through UpdateClip. OnRender draws an outer border and an optional one-unit inner border only
 * while this presenter's own IsSelected is true. It picks the outer brush from IsEnabled,
 * IsPressed and IsPointerOver. The clip follows the parent item's IsSelected instead, so the two
 * can disagree if they are set apart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class GridViewItemPresenter : ContentPresenter
    {
        /// <summary>
        /// Remembers the item whose events are subscribed, so the same handlers can be taken off
        /// that exact instance when the visual parent changes.
        /// </summary>
        private GridViewItem _parentItem;

        internal GridViewItem GetOwningItem()
        {
            // Reads TemplatedParent each time rather than _parentItem, so it returns null whenever
            // the presenter is not inside a GridViewItem template.
            return TemplatedParent as GridViewItem;
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Only the TopLeft value is ever read, both for the clip and for the drawn borders. For
        /// example, 4,8,8,8 rounds all four corners by 4. The plain PropertyMetadata raises only
        /// the hook below, so the new radius appears at the next UpdateClip or OnRender.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(GridViewItemPresenter),
                new PropertyMetadata(default(CornerRadius), OnCornerRadiusChanged));

        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The cast holds because this callback is registered only for CornerRadiusProperty on
            // this type, so d is always a GridViewItemPresenter or a subclass.
            GridViewItemPresenter presenter = (GridViewItemPresenter)d;
            presenter.OnCornerRadiusChanged((CornerRadius)args.OldValue, (CornerRadius)args.NewValue);
        }

        protected virtual void OnCornerRadiusChanged(CornerRadius oldValue, CornerRadius newValue)
        {
            // This empty method is put here as a hook for derived classes to be able to
            // be notified of the value change of the CornerRadius property in a
            // direct and efficient way instead of relying or customizing a Style or
            // ValueConverter.
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Unsubscribing first keeps the handlers from being attached twice and stops an old
            // item from driving this presenter's clip after a re-parent.
            if (_parentItem != null)
            {
                // Removal with a newly made delegate still works, because delegate equality
                // compares the target and the method, not the instance.
                _parentItem.SizeChanged -= new SizeChangedEventHandler(OnParentSizeChanged);

                _parentItem.Selected -= OnParentItemSelected;
                _parentItem.Unselected -= OnParentItemUnselected;
            }

            // It is null when the presenter is not templated by a GridViewItem; then no handlers
            // are attached and no clip is set.
            _parentItem = TemplatedParent as GridViewItem;

            if (_parentItem != null)
            {
                _parentItem.SizeChanged += OnParentSizeChanged;
                _parentItem.Selected += OnParentItemSelected;
                _parentItem.Unselected += OnParentItemUnselected;

                // Setting the clip now means the content is clipped before any size or selection
                // event has fired.
                UpdateClip();
            }
        }

        private void OnParentItemUnselected(object sender, RoutedEventArgs e)
        {
            UpdateClip();
        }

        private void OnParentItemSelected(object sender, RoutedEventArgs e)
        {
            UpdateClip();
        }

        /// <summary>
        /// It is only reached after _parentItem has been set to a non-null item, since every caller
        /// is a handler on it or sits inside the non-null check above. Both early returns leave any
        /// earlier clip as it was.
        /// </summary>
        private void UpdateClip()
        {
            if (Content == null)
            {
                return;
            }

            // GetVisualChild(0) expects at least one visual child, which may not exist yet if the
            // content template has not been expanded.
            if (VisualChildrenCount == 0 || GetVisualChild(0) is not FrameworkElement content)
            {
                return;
            }

            // The clip starts at the origin with the parent's full rendered size. For example, a
            // 100x80 item gives (0,0,100,80).
            Rect rect = new Rect(_parentItem.RenderSize);

            if (_parentItem.IsSelected)
            {
                // Have the clip (including the inner border) start just within the borders
                rect = Rect.Inflate(rect, -3.0, -3.0);
                content.Clip = new RectangleGeometry() { Rect = rect, RadiusX = this.CornerRadius.TopLeft, RadiusY = this.CornerRadius.TopLeft };
            }
            else
            {
                // While unselected, the clip covers the whole item but keeps the same rounded
                // corners.
                content.Clip = new RectangleGeometry() { Rect = rect, RadiusX = this.CornerRadius.TopLeft, RadiusY = this.CornerRadius.TopLeft };
            }
        }

        private void OnParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateClip();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Drawing from OnRender sits beneath this presenter's child visuals, so the 3-unit
            // inset clip on the content is what keeps the content from covering the borders.
            double cornerRadius = CornerRadius.TopLeft;

            // It checks this presenter's IsSelected property, not the parent item's; when it is
            // false, nothing is drawn at all.
            if (IsSelected)
            {
                Pen borderPen = new Pen();
                // Only the Left side of the thickness is used, as a single stroke width for all
                // four edges.
                borderPen.Thickness = SelectedBorderThickness.Left;

                // The brushes have a set priority: disabled first, then pressed, then
                // pointer-over, then the normal brush. For example, an item that is disabled and
                // pressed at once gets SelectedDisabledBorderBrush.
                if (!IsEnabled)
                {
                    borderPen.Brush = this.SelectedDisabledBorderBrush;
                }
                else if (IsPressed)
                {
                    borderPen.Brush = this.SelectedPressedBorderBrush;
                }
                else if (IsPointerOver)
                {
                    borderPen.Brush = this.SelectedPointerOverBorderBrush;
                }
                else
                {
                    borderPen.Brush = this.SelectedBorderBrush;
                }

                // A zero thickness or a null brush skips only the outer border; the inner border
                // below can still be drawn.
                if (borderPen.Thickness > 0 && borderPen.Brush != null)
                {
                    // Draw outer border
                    double borderOffset = borderPen.Thickness * 0.5;      // Use half the border, to account for the fact that the border is drawn centered on the outside-size of the rectangle.
                    var rectangle = new Rect(new Point(borderOffset, borderOffset),
                                             new Point(RenderSize.Width - borderOffset, RenderSize.Height - borderOffset));

                    dc.DrawRoundedRectangle(null,       // Don't paint background
                                            borderPen,
                                            rectangle,
                                            cornerRadius, cornerRadius);
                }

                // This depends only on its own brush, so it draws even when the outer border was
                // skipped. Its width is always 1.
                if (this.SelectedInnerBorderBrush != null)
                {
                    // Draw inner border
                    Pen innerBorderPen = new Pen();
                    innerBorderPen.Thickness = 1;
                    innerBorderPen.Brush = this.SelectedInnerBorderBrush;

                    // The offset places the inner stroke just inside the outer one. With an outer
                    // thickness of 2 it is 2.5, so the stroke fills 2..3, and together the strokes
                    // cover the 3-unit band that the selected clip leaves open.
                    double borderOffset = borderPen.Thickness + innerBorderPen.Thickness * 0.5;      // Use half the border, to account for the fact that the border is drawn centered on the outside-size of the rectangle.
                    var rectangle = new Rect(new Point(borderOffset, borderOffset),
                                             new Point(RenderSize.Width - borderOffset, RenderSize.Height - borderOffset));

                    // The corner radius shrinks by the same offset so both curves stay parallel.
                    // For example, a radius of 8 with an outer thickness of 2 gives 5.5.
                    double innerCornerRadius = cornerRadius - borderPen.Thickness - innerBorderPen.Thickness * 0.5;
                    dc.DrawRoundedRectangle(null,       // Don't paint background
                                            innerBorderPen,
                                            rectangle,
                                            innerCornerRadius, innerCornerRadius);
                }
            }
        }

        public GridViewItemPresenter()
        {

        }

        public Brush SelectedBorderBrush
        {
            get { return (Brush)GetValue(SelectedBorderBrushProperty); }
            set { SetValue(SelectedBorderBrushProperty, value); }
        }

        /// <summary>
        /// Like the other selected-border brushes, AffectsRender makes a change to this value
        /// redraw the presenter through OnRender.
        /// </summary>
        public static readonly DependencyProperty SelectedBorderBrushProperty =
            DependencyProperty.Register(
                "SelectedBorderBrush",
                typeof(Brush),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush SelectedPointerOverBorderBrush
        {
            get { return (Brush)GetValue(SelectedPointerOverBorderBrushProperty); }
            set { SetValue(SelectedPointerOverBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedPointerOverBorderBrushProperty =
            DependencyProperty.Register(
                "SelectedPointerOverBorderBrush",
                typeof(Brush),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush SelectedPressedBorderBrush
        {
            get { return (Brush)GetValue(SelectedPressedBorderBrushProperty); }
            set { SetValue(SelectedPressedBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedPressedBorderBrushProperty =
            DependencyProperty.Register(
                "SelectedPressedBorderBrush",
                typeof(Brush),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush SelectedDisabledBorderBrush
        {
            get { return (Brush)GetValue(SelectedDisabledBorderBrushProperty); }
            set { SetValue(SelectedDisabledBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedDisabledBorderBrushProperty =
            DependencyProperty.Register(
                "SelectedDisabledBorderBrush",
                typeof(Brush),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(Brush), FrameworkPropertyMetadataOptions.AffectsRender));

        public Thickness SelectedBorderThickness
        {
            get { return (Thickness)GetValue(SelectedBorderThicknessProperty); }
            set { SetValue(SelectedBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Only Left is read when drawing, but a change to any side still asks for a redraw because
        /// of AffectsRender.
        /// </summary>
        public static readonly DependencyProperty SelectedBorderThicknessProperty =
            DependencyProperty.Register(
                "SelectedBorderThickness",
                typeof(Thickness),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(Thickness), FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush SelectedInnerBorderBrush
        {
            get { return (Brush)GetValue(SelectedInnerBorderBrushProperty); }
            set { SetValue(SelectedInnerBorderBrushProperty, value); }
        }

        /// <summary>
        /// This one uses plain PropertyMetadata, so setting it does not request a redraw by itself;
        /// it shows at the next OnRender.
        /// </summary>
        public static readonly DependencyProperty SelectedInnerBorderBrushProperty =
            DependencyProperty.Register(
                "SelectedInnerBorderBrush",
                typeof(Brush),
                typeof(GridViewItemPresenter),
                new PropertyMetadata(default(Brush)));

        public bool IsPointerOver
        {
            get { return (bool)GetValue(IsPointerOverProperty); }
            set { SetValue(IsPointerOverProperty, value); }
        }

        /// <summary>
        /// These state flags live on the presenter itself; OnRender reads them to choose the outer
        /// brush, and AffectsRender redraws when they change.
        /// </summary>
        public static readonly DependencyProperty IsPointerOverProperty =
            DependencyProperty.Register(
                "IsPointerOver",
                typeof(bool),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register(
                "IsPressed",
                typeof(bool),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// This flag, not the parent item's selection, decides whether OnRender draws any border.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsMostSelected
        {
            get { return (bool)GetValue(IsMostSelectedProperty); }
            set { SetValue(IsMostSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsMostSelectedProperty =
            DependencyProperty.Register(
                "IsMostSelected",
                typeof(bool),
                typeof(GridViewItemPresenter),
                new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
