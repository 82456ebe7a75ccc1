/*
 * Declares six DependencyObject holders, one per control family, each exposing plain dependency
 * properties that a control fills in and its template reads through bindings. None registers a
 * change callback, coercion or validation, so each value is stored exactly as set and the only
 * effect is change notification to bindings. They use PropertyMetadata rather than
 * FrameworkPropertyMetadata, so setting a value never invalidates layout by itself. As
 * DependencyObjects, they can only be changed on the thread that created them.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class NavigationViewTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Defaults to 0.0 and, like every property here, keeps its default until the owning
        /// control assigns a value.
        /// </summary>
        public static readonly DependencyProperty TopPaddingProperty = DependencyProperty.Register(nameof(TopPadding), typeof(double), typeof(NavigationViewTemplateSettings), new PropertyMetadata(0.0));

        public double TopPadding
        {
            get => (double)GetValue(TopPaddingProperty);
            set => SetValue(TopPaddingProperty, value);
        }
    }

    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class ExpanderTemplateSettings : DependencyObject
    {
        /// <summary>
        /// ContentHeight and NegativeContentHeight are separate stores. Nothing here keeps one the
        /// negative of the other, so code that updates one has to update the other itself.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(nameof(ContentHeight), typeof(double), typeof(ExpanderTemplateSettings), new PropertyMetadata(0.0));

        public double ContentHeight
        {
            get => (double)GetValue(ContentHeightProperty);
            set => SetValue(ContentHeightProperty, value);
        }

        /// <summary>
        /// Its 0.0 default matches ContentHeight's default until either one is set.
        /// </summary>
        public static readonly DependencyProperty NegativeContentHeightProperty = DependencyProperty.Register(nameof(NegativeContentHeight), typeof(double), typeof(ExpanderTemplateSettings), new PropertyMetadata(0.0));

        public double NegativeContentHeight
        {
            get => (double)GetValue(NegativeContentHeightProperty);
            set => SetValue(NegativeContentHeightProperty, value);
        }
    }

    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class SplitViewTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Holds a GridLength, so a template can bind a column or row size to it directly. It
        /// starts as default(GridLength) and isn't derived from OpenPaneLength.
        /// </summary>
        public static readonly DependencyProperty OpenPaneGridLengthProperty = DependencyProperty.Register(nameof(OpenPaneGridLength), typeof(GridLength), typeof(SplitViewTemplateSettings), new PropertyMetadata(default(GridLength)));

        public GridLength OpenPaneGridLength
        {
            get => (GridLength)GetValue(OpenPaneGridLengthProperty);
            set => SetValue(OpenPaneGridLengthProperty, value);
        }

        /// <summary>
        /// Set separately from OpenPaneGridLength; neither one is computed from the other here.
        /// </summary>
        public static readonly DependencyProperty CompactPaneGridLengthProperty = DependencyProperty.Register(nameof(CompactPaneGridLength), typeof(GridLength), typeof(SplitViewTemplateSettings), new PropertyMetadata(default(GridLength)));

        public GridLength CompactPaneGridLength
        {
            get => (GridLength)GetValue(CompactPaneGridLengthProperty);
            set => SetValue(CompactPaneGridLengthProperty, value);
        }

        /// <summary>
        /// A plain double with no change callback; nothing here derives it from the GridLength
        /// properties above or pushes it into them.
        /// </summary>
        public static readonly DependencyProperty OpenPaneLengthProperty = DependencyProperty.Register(nameof(OpenPaneLength), typeof(double), typeof(SplitViewTemplateSettings), new PropertyMetadata(0.0));

        public double OpenPaneLength
        {
            get => (double)GetValue(OpenPaneLengthProperty);
            set => SetValue(OpenPaneLengthProperty, value);
        }

        /// <summary>
        /// The value is stored, not computed, so setting OpenPaneLength or any other length doesn't
        /// change it.
        /// </summary>
        public static readonly DependencyProperty OpenPaneLengthMinusCompactLengthProperty = DependencyProperty.Register(nameof(OpenPaneLengthMinusCompactLength), typeof(double), typeof(SplitViewTemplateSettings), new PropertyMetadata(0.0));

        public double OpenPaneLengthMinusCompactLength
        {
            get => (double)GetValue(OpenPaneLengthMinusCompactLengthProperty);
            set => SetValue(OpenPaneLengthMinusCompactLengthProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0 like its siblings. A value of either sign is kept as it is, since no
        /// validation callback is registered.
        /// </summary>
        public static readonly DependencyProperty NegativeOpenPaneLengthProperty = DependencyProperty.Register(nameof(NegativeOpenPaneLength), typeof(double), typeof(SplitViewTemplateSettings), new PropertyMetadata(0.0));

        public double NegativeOpenPaneLength
        {
            get => (double)GetValue(NegativeOpenPaneLengthProperty);
            set => SetValue(NegativeOpenPaneLengthProperty, value);
        }

        /// <summary>
        /// The last of the separate double lengths. Any of them that the template reads must be
        /// assigned by the owner, or it reads 0.0.
        /// </summary>
        public static readonly DependencyProperty NegativeOpenPaneLengthMinusCompactLengthProperty = DependencyProperty.Register(nameof(NegativeOpenPaneLengthMinusCompactLength), typeof(double), typeof(SplitViewTemplateSettings), new PropertyMetadata(0.0));

        public double NegativeOpenPaneLengthMinusCompactLength
        {
            get => (double)GetValue(NegativeOpenPaneLengthMinusCompactLengthProperty);
            set => SetValue(NegativeOpenPaneLengthMinusCompactLengthProperty, value);
        }
    }

    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class TeachingTipTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Thickness defaults to zero on all four sides, so an unset margin adds no offset.
        /// </summary>
        public static readonly DependencyProperty TopRightHighlightMarginProperty = DependencyProperty.Register(nameof(TopRightHighlightMargin), typeof(Thickness), typeof(TeachingTipTemplateSettings), new PropertyMetadata(default(Thickness)));

        public Thickness TopRightHighlightMargin
        {
            get => (Thickness)GetValue(TopRightHighlightMarginProperty);
            set => SetValue(TopRightHighlightMarginProperty, value);
        }

        /// <summary>
        /// Separate from TopRightHighlightMargin; the two are set and read on their own.
        /// </summary>
        public static readonly DependencyProperty TopLeftHighlightMarginProperty = DependencyProperty.Register(nameof(TopLeftHighlightMargin), typeof(Thickness), typeof(TeachingTipTemplateSettings), new PropertyMetadata(default(Thickness)));

        public Thickness TopLeftHighlightMargin
        {
            get => (Thickness)GetValue(TopLeftHighlightMarginProperty);
            set => SetValue(TopLeftHighlightMarginProperty, value);
        }

        /// <summary>
        /// Reference-typed with a null default, unlike the value-typed properties here, so a
        /// binding to it sees null until an icon is assigned.
        /// </summary>
        public static readonly DependencyProperty IconElementProperty = DependencyProperty.Register(nameof(IconElement), typeof(IconElement), typeof(TeachingTipTemplateSettings), new PropertyMetadata(null));

        public IconElement IconElement
        {
            get => (IconElement)GetValue(IconElementProperty);
            set => SetValue(IconElementProperty, value);
        }
    }

    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class CommandBarTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Has the same name as ExpanderTemplateSettings.ContentHeight but is a separate
        /// registration owned by this class, so values never pass between the two.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(nameof(ContentHeight), typeof(double), typeof(CommandBarTemplateSettings), new PropertyMetadata(0.0));

        public double ContentHeight
        {
            get => (double)GetValue(ContentHeightProperty);
            set => SetValue(ContentHeightProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0, like the two width limits after it. If bound to a MaxHeight, that 0.0
        /// allows no height until the owner sets a real value.
        /// </summary>
        public static readonly DependencyProperty OverflowContentMaxHeightProperty = DependencyProperty.Register(nameof(OverflowContentMaxHeight), typeof(double), typeof(CommandBarTemplateSettings), new PropertyMetadata(0.0));

        public double OverflowContentMaxHeight
        {
            get => (double)GetValue(OverflowContentMaxHeightProperty);
            set => SetValue(OverflowContentMaxHeightProperty, value);
        }

        /// <summary>
        /// The minimum and maximum widths are separate; nothing here keeps the minimum at or below
        /// the maximum.
        /// </summary>
        public static readonly DependencyProperty OverflowContentMinWidthProperty = DependencyProperty.Register(nameof(OverflowContentMinWidth), typeof(double), typeof(CommandBarTemplateSettings), new PropertyMetadata(0.0));

        public double OverflowContentMinWidth
        {
            get => (double)GetValue(OverflowContentMinWidthProperty);
            set => SetValue(OverflowContentMinWidthProperty, value);
        }

        /// <summary>
        /// Has the same 0.0 default and the same lack of coercion as the other overflow limits.
        /// </summary>
        public static readonly DependencyProperty OverflowContentMaxWidthProperty = DependencyProperty.Register(nameof(OverflowContentMaxWidth), typeof(double), typeof(CommandBarTemplateSettings), new PropertyMetadata(0.0));

        public double OverflowContentMaxWidth
        {
            get => (double)GetValue(OverflowContentMaxWidthProperty);
            set => SetValue(OverflowContentMaxWidthProperty, value);
        }
    }

    /// <summary>
    /// Values computed by the control for its template to bind to.
    /// </summary>
    public class AppBarButtonTemplateSettings : DependencyObject
    {
        /// <summary>
        /// The only property of this holder. It defaults to 0.0 and has no coercion, so any value,
        /// even a negative width, is kept as set.
        /// </summary>
        public static readonly DependencyProperty KeyboardAcceleratorTextMinWidthProperty = DependencyProperty.Register(nameof(KeyboardAcceleratorTextMinWidth), typeof(double), typeof(AppBarButtonTemplateSettings), new PropertyMetadata(0.0));

        public double KeyboardAcceleratorTextMinWidth
        {
            get => (double)GetValue(KeyboardAcceleratorTextMinWidthProperty);
            set => SetValue(KeyboardAcceleratorTextMinWidthProperty, value);
        }
    }
}
