/*
 * Draws a WPF rating control as two rows of glyphs taken from its template: a row of unset glyphs
 * with a row of set glyphs that are clipped to show how much of each item is filled. Mouse input
 * on the background panel drives two values. Hovering sets the read-only PointerOverValue, and a
 * press and release captured on that panel sets Value, which coercion keeps at -1 (no rating) or
 * within 1..MaxRating. UpdateItems builds the glyphs only once OnApplyTemplate has found the
 * panels, and rebuilds them when MaxRating or IsZoomEnabled changes. Per-item converters bound to
 * these values produce each glyph's zoom scale and clip rectangle, so the glyphs refresh without
 * further code.
 */
namespace Telranix.SolneVo.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Data;
    using System.Globalization;

    public class RatingControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Set by a left press on the background panel when the control is not read-only, and
        /// cleared by the matching release; only a release that finds it set changes Value.
        /// </summary>
        private bool isMouseDownInControl;
        /// <summary>
        /// Template parts found by name in OnApplyTemplate; they stay null if the template lacks
        /// them. The background panel holds the unset glyphs and receives all mouse handlers, while
        /// the foreground panel holds the clipped set glyphs.
        /// </summary>
        private StackPanel foregroundStackPanel;
        private StackPanel backgroundStackPanel;

        public static readonly DependencyProperty IsZoomEnabledProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty PlaceholderValueProperty;
        public static readonly DependencyProperty MaxRatingProperty;
        public static readonly DependencyProperty ItemInfoProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty IsClearEnabledProperty;
        public static readonly DependencyProperty InitialSetValueProperty;
        public static readonly DependencyProperty CaptionProperty;
        /// <summary>
        /// The key is private, so only the control can write PointerOverValue, through its private
        /// setter; outside code can only read PointerOverValueProperty.
        /// </summary>
        private static readonly DependencyPropertyKey PointerOverValuePropertyKey;
        public static readonly DependencyProperty PointerOverValueProperty;
        public static readonly DependencyProperty UseSystemFocusVisualsProperty;

        public RatingControl()
        {
        }

        static RatingControl()
        {
            RatingControl.IsZoomEnabledProperty = DependencyProperty.Register("IsZoomEnabled", typeof(bool), typeof(RatingControl), new PropertyMetadata(true, new PropertyChangedCallback(RatingControl.OnZoomEnabledChanged)));
            // Value defaults to -1, meaning no rating. The validate callback runs before coercion,
            // so NaN or infinity makes SetValue throw instead of being clamped.
            RatingControl.ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RatingControl), new FrameworkPropertyMetadata(-1.0, new PropertyChangedCallback(RatingControl.OnValueChanged), new CoerceValueCallback(RatingControl.CoerceValue)), new ValidateValueCallback(RatingControl.IsValueValid));
            RatingControl.PlaceholderValueProperty = DependencyProperty.Register("PlaceholderValue", typeof(double), typeof(RatingControl), new PropertyMetadata((PropertyChangedCallback)null));
            RatingControl.MaxRatingProperty = DependencyProperty.Register("MaxRating", typeof(int), typeof(RatingControl), new FrameworkPropertyMetadata(5, new PropertyChangedCallback(OnMaxRatingChanged), new CoerceValueCallback(CoerceMaxRating)));
            RatingControl.ItemInfoProperty = DependencyProperty.Register("ItemInfo", typeof(RatingItemInfo), typeof(RatingControl), new PropertyMetadata((object)null));
            RatingControl.IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RatingControl), new PropertyMetadata(false));
            RatingControl.IsClearEnabledProperty = DependencyProperty.Register("IsClearEnabled", typeof(bool), typeof(RatingControl), new PropertyMetadata(true));
            RatingControl.InitialSetValueProperty = DependencyProperty.Register("InitialSetValue", typeof(int), typeof(RatingControl), new PropertyMetadata(0));
            RatingControl.CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(RatingControl), new PropertyMetadata((object)null));
            // -1 means the pointer is not over the items.
            RatingControl.PointerOverValuePropertyKey = DependencyProperty.RegisterReadOnly("PointerOverValue", typeof(double), typeof(RatingControl), new PropertyMetadata(-1.0));
            RatingControl.PointerOverValueProperty = RatingControl.PointerOverValuePropertyKey.DependencyProperty;
            RatingControl.UseSystemFocusVisualsProperty = DependencyProperty.Register("UseSystemFocusVisuals", typeof(bool), typeof(RatingControl), new PropertyMetadata(false));
            // Makes WPF look up the default style keyed by this type, which supplies the template
            // with the named panels.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingControl), new FrameworkPropertyMetadata(typeof(RatingControl)));
        }

        public override void OnApplyTemplate()
        {
            // Detaches the handlers from the panel of the previous template, so a re-applied
            // template leaves no handlers on the old panel and adds none twice.
            if (this.backgroundStackPanel != null)
            {
                this.backgroundStackPanel.MouseLeftButtonDown -= this.BackgroundStackPanel_MouseLeftButtonDown;
                this.backgroundStackPanel.MouseLeftButtonUp -= this.BackgroundStackPanel_MouseLeftButtonUp;
                this.backgroundStackPanel.MouseMove -= this.BackgroundStackPanel_MouseMove;
                this.backgroundStackPanel.MouseLeave -= this.BackgroundStackPanel_MouseLeave;
                this.backgroundStackPanel.MouseEnter -= this.BackgroundStackPanel_MouseEnter;
            }

            base.OnApplyTemplate();

            this.foregroundStackPanel = base.GetTemplateChild("RatingForegroundStackPanel") as StackPanel;
            this.backgroundStackPanel = base.GetTemplateChild("RatingBackgroundStackPanel") as StackPanel;

            if (this.backgroundStackPanel != null)
            {
                this.backgroundStackPanel.MouseLeftButtonDown += this.BackgroundStackPanel_MouseLeftButtonDown;
                this.backgroundStackPanel.MouseLeftButtonUp += this.BackgroundStackPanel_MouseLeftButtonUp;
                this.backgroundStackPanel.MouseMove += this.BackgroundStackPanel_MouseMove;
                this.backgroundStackPanel.MouseLeave += this.BackgroundStackPanel_MouseLeave;
                this.backgroundStackPanel.MouseEnter += this.BackgroundStackPanel_MouseEnter;
            }

            // Items can only be built here or later; property-change callbacks that run before the
            // template is applied reach UpdateItems and return early.
            this.UpdateItems();
        }

        private void UpdateItems()
        {
            if (this.backgroundStackPanel == null) return;

            // The rebuild starts from empty panels, so items from an earlier MaxRating or zoom
            // setting are not kept.
            this.backgroundStackPanel.Children.Clear();
            this.foregroundStackPanel.Children.Clear();
            
            // Scaling pivots at the horizontal center, 80% of the way down, so a zoomed glyph
            // grows around a point near its base.
            var originPoint = new Point(0.5, 0.8);

            for (int i = 0; i < this.MaxRating; i++)
            {
                // A single transform is shared by the unset and set glyph of an item so both zoom
                // together; without zoom it stays at a fixed half size.
                var scaleTransform = new ScaleTransform
                {
                    ScaleX = 0.5,
                    ScaleY = 0.5
                };

                if (this.IsZoomEnabled)
                {
                    // Each item's scale follows PointerOverValue through a converter that knows
                    // this item's index i.
                    var zoomBinding = new Binding("PointerOverValue") { Source = this, Converter = new ValueToZoomConverter(i) };
                    System.Windows.Data.BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleXProperty, zoomBinding);
                    System.Windows.Data.BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleYProperty, zoomBinding);
                }

                // This one binding to the control's FontSize drives font size, width and height,
                // so each item is a FontSize square and the 32 set below is replaced. The same
                // binding is the clip's fourth input.
                var textblockBinding = new Binding("FontSize") { Source = this };

                var backgroundTextBlock = new TextBlock
                {
                    Text = ((RatingItemFontInfo)this.ItemInfo).UnsetGlyph,
                    FontSize = 32.0,
                    IsHitTestVisible = false,
                    Width = 32.0,
                    Height = 32.0,
                    Margin = new Thickness(-8.0, -8.0, 0.0, 0.0),
                    RenderTransform = scaleTransform,
                    RenderTransformOrigin = originPoint
                };
                backgroundStackPanel.Children.Add(backgroundTextBlock);
                backgroundTextBlock.SetBinding(TextBlock.FontSizeProperty, textblockBinding);
                backgroundTextBlock.SetBinding(TextBlock.WidthProperty, textblockBinding);
                backgroundTextBlock.SetBinding(TextBlock.HeightProperty, textblockBinding);

                var foregroundTextBlock = new TextBlock
                {
                    Text = ((RatingItemFontInfo)this.ItemInfo).Glyph,
                    FontSize = 32.0,
                    IsHitTestVisible = false,
                    Width = 32.0,
                    Height = 32.0,
                    Margin = new Thickness(-8.0, -8.0, 0.0, 0.0),
                    RenderTransform = scaleTransform,
                    RenderTransformOrigin = originPoint
                };
                foregroundStackPanel.Children.Add(foregroundTextBlock);
                foregroundTextBlock.SetBinding(TextBlock.FontSizeProperty, textblockBinding);
                foregroundTextBlock.SetBinding(TextBlock.WidthProperty, textblockBinding);
                foregroundTextBlock.SetBinding(TextBlock.HeightProperty, textblockBinding);

                // Any change to Value, PlaceholderValue, PointerOverValue or FontSize re-runs the
                // clip converter for this index.
                var clipBinding = new MultiBinding();
                clipBinding.Converter = new ValueToClipConverter(i);

                clipBinding.Bindings.Add(new Binding("Value") { Source = this });
                clipBinding.Bindings.Add(new Binding("PlaceholderValue") { Source = this });
                clipBinding.Bindings.Add(new Binding("PointerOverValue") { Source = this });
                clipBinding.Bindings.Add(textblockBinding);

                foregroundTextBlock.SetBinding(TextBlock.ClipProperty, clipBinding);
            }
        }

        void BackgroundStackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        void BackgroundStackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // The clip converter treats -1 as no hover and falls back to Value; the zoom converter
            // gives every item about the base 0.5 scale.
            this.PointerOverValue = -1.0;
        }

        private void BackgroundStackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover value is the fraction across the panel times MaxRating, e.g. X=30 on a
            // 100-wide panel with MaxRating 5 gives 1.5. This runs even when read-only.
            var point = e.GetPosition(this.backgroundStackPanel);
            var percent = point.X / this.backgroundStackPanel.ActualWidth;

            this.PointerOverValue = percent * this.MaxRating;
        }

        private double GetValue(MouseEventArgs e)
        {
            // Adding 1 maps any point within item i into [i+1, i+2), which the release handler
            // truncates to i+1: X=30, width 100, MaxRating 5 gives 1+1.5=2.5, later 2. Under
            // capture the point can lie outside the panel; right of it clamps to MaxRating, at or
            // left of its left edge returns -1.
            var point = e.GetPosition(this.backgroundStackPanel);
            var percent = point.X / this.backgroundStackPanel.ActualWidth;
            if (percent <= 0.0) return -1;

            return Math.Min(1.0 + percent * this.MaxRating, this.MaxRating);
        }

        private void BackgroundStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var stackPanel = (StackPanel)sender;

            if (this.isMouseDownInControl)
            {
                // Ends the press started in the left-button-down handler and stops the release
                // from bubbling further.
                this.isMouseDownInControl = false;
                stackPanel.ReleaseMouseCapture();
                e.Handled = true;

                var newValue = this.GetValue(e);
                if (newValue < 0.0)
                {
                    // A release at or left of the panel's left edge clears the rating when
                    // clearing is allowed; otherwise it sets the lowest rating, 1.
                    this.Value = this.IsClearEnabled ? -1 : 1;
                    return;
                }

                // Truncation makes every rating set by a click a whole number.
                newValue = (int)newValue;

                // Releasing on the item equal to the current rating toggles it off, e.g. Value 3
                // and a release inside the third item gives -1.
                if (this.IsClearEnabled && newValue == this.Value)
                {
                    this.Value = -1.0;
                    return;
                }

                this.Value = newValue;
            }
        }

        private void BackgroundStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var stackPanel = (StackPanel)sender;

            // When read-only, no press is recorded, so the release handler leaves Value alone. A
            // second press while one is in progress is ignored.
            if (!this.isMouseDownInControl && !this.IsReadOnly)
            {
                this.isMouseDownInControl = true;
                stackPanel.CaptureMouse();
                e.Handled = true;
            }
        }

        public bool IsZoomEnabled
        {
            get { return (bool)GetValue(IsZoomEnabledProperty); }
            set { SetValue(IsZoomEnabledProperty, value); }
        }

        private static void OnZoomEnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var ratingControl = (RatingControl)o;
            // The rebuild adds or leaves out the zoom bindings on each item's transform.
            ratingControl.UpdateItems();
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static bool IsValueValid(object value)
        {
            var dv = (double)value;

            // Returning false makes WPF reject the value with an ArgumentException.
            if (double.IsNaN(dv) || double.IsInfinity(dv))
            {
                return false;
            }

            return true;
        }

        private static object CoerceValue(DependencyObject o, object value)
        {
            var ratingControl = (RatingControl)o;
            var newValue = (double)value;
            double maximum = ratingControl.MaxRating;

            // Checks run in order: negative becomes -1, above MaxRating becomes MaxRating, and
            // what is left in [0,1) becomes 1. With MaxRating 5: -0.3 gives -1, 0.4 gives 1, 7
            // gives 5, and 2.5 stays 2.5, drawn as a half-filled third item.
            if (newValue < 0.0) return -1.0;
            if (newValue > maximum) return maximum;
            if (newValue < 1.0) return 1.0;

            return value;
        }

        private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var ratingControl = (RatingControl)o;
            ratingControl.OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Receives the old and new stored values after coercion and raises ValueChanged directly
        /// on its subscribers, not routed through the element tree; an override that skips the base
        /// call stops the event.
        /// </summary>
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        public double PlaceholderValue
        {
            get { return (double)GetValue(PlaceholderValueProperty); }
            set { SetValue(PlaceholderValueProperty, value); }
        }

        public int MaxRating
        {
            get { return (int)GetValue(MaxRatingProperty); }
            set { SetValue(MaxRatingProperty, value); }
        }

        private static object CoerceMaxRating(DependencyObject o, object value)
        {
            RatingControl ratingControl = (RatingControl)o;

            int newValue = (int)value;

            // Values below 1 become 1, so at least one item is always built.
            if (newValue < 1)
                return 1;

            return value;
        }

        private static void OnMaxRatingChanged(DependencyObject o, DependencyPropertyChangedEventArgs arg)
        {
            RatingControl ratingControl = (RatingControl)o;
            ratingControl.OnMaxRatingChanged((int)arg.OldValue, (int)arg.NewValue);
        }

        protected virtual void OnMaxRatingChanged(int oldValue, int newValue)
        {
            // Item count changed, so all glyphs and their index-bound converters are recreated.
            this.UpdateItems();
        }

        public RatingItemInfo ItemInfo
        {
            get { return (RatingItemInfo)GetValue(ItemInfoProperty); }
            set { SetValue(ItemInfoProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsClearEnabled
        {
            get { return (bool)GetValue(IsClearEnabledProperty); }
            set { SetValue(IsClearEnabledProperty, value); }
        }

        public int InitialSetValue
        {
            get { return (int)GetValue(InitialSetValueProperty); }
            set { SetValue(InitialSetValueProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// -1 while the pointer is away; otherwise a fraction from 0 to MaxRating set by mouse
        /// moves.
        /// </summary>
        public double PointerOverValue
        {
            get { return (double)GetValue(PointerOverValueProperty); }
            private set { this.SetValue(RatingControl.PointerOverValuePropertyKey, value); }
        }

        public bool UseSystemFocusVisuals
        {
            get { return (bool)GetValue(UseSystemFocusVisualsProperty); }
            set { SetValue(UseSystemFocusVisualsProperty, value); }
        }

        /// <summary>
        /// Turns the hover value into a scale for item myIndex, peaking when the pointer is over
        /// that item's center.
        /// </summary>
        public class ValueToZoomConverter : System.Windows.Data.IValueConverter
        {
            private int myIndex;

            public ValueToZoomConverter(int index)
            {
                this.myIndex = index;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var v = (double)value;
                // Gaussian bump around center i+0.5 with deviation 0.5, so a = -2 and the scale is
                // 0.5 + 0.25·exp(-2d²), in (0.5, 0.75]. Hover 1.5 gives item 1 the full 0.75 and
                // item 0 (d=1) about 0.534; hover -1 gives item 0 about 0.503.
                var center = this.myIndex + 0.5;
                var distanceToCenter = v - center;
                var standardDeviation = 0.5;
                var a = -1.0 / (2 * standardDeviation * standardDeviation);
                var y = Math.Exp(distanceToCenter * distanceToCenter * a);

                return 0.5 + y * 0.25;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class ValueToClipConverter : System.Windows.Data.IMultiValueConverter
        {
            /// <summary>
            /// Index of the item this converter clips.
            /// </summary>
            private int myIndex;

            public ValueToClipConverter(int index)
            {
                this.myIndex = index;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                double rating = (double)values[0];
                double placeholder = (double)values[1];
                double pointerOver = (double)values[2];

                // Hover is mapped the same way a click is, e.g. 1.5 becomes (int)2.5 = 2, so the
                // preview shows what a release there would set.
                if (pointerOver < 0.0)
                    pointerOver = -1.0;
                else
                    pointerOver = (int)(1.0 + pointerOver);

                // Priority: a hover preview wins, else Value, else PlaceholderValue when Value is
                // -1.
                if (pointerOver != -1.0)
                    rating = pointerOver;
                else if (rating == -1.0)
                    rating = placeholder;

                double fontSize = (double)values[3];

                double thisMin = this.myIndex;
                double thisMax = this.myIndex + 1;

                // The part of item i that is filled: for rating 2.5, items 0 and 1 are full, item
                // 2 is half and items 3 and 4 are empty.
                double percentOfThis = rating < thisMin ? 0.0: (rating > thisMax ? 1.0 : rating - thisMin);

                // The clip keeps the left part of the FontSize-square glyph, full height, with
                // width equal to the filled fraction.
                var rect = new Rect(0.0, 0.0, percentOfThis * fontSize, fontSize);

                return new RectangleGeometry(rect);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
