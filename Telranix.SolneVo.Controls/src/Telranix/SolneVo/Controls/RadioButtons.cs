using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Represents a selection control that presents its items as radio buttons.
    /// </summary>
    public partial class RadioButtons : Selector
    {
        /// <summary>
        /// Identifies the <see cref="MaxColumns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsProperty = DependencyProperty.Register("MaxColumns", typeof(int), typeof(RadioButtons), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="HeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(RadioButtons), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(RadioButtons), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ColumnSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnSpacingProperty = DependencyProperty.Register("ColumnSpacing", typeof(double), typeof(RadioButtons), new PropertyMetadata(0d));

        /// <summary>
        /// Identifies the <see cref="RowSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register("RowSpacing", typeof(double), typeof(RadioButtons), new PropertyMetadata(0d));

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioButtons"/> class.
        /// </summary>
        public RadioButtons()
        {
            // The panel is built in code so each panel instance is bound back to this control. A
            // later change to MaxColumns, ColumnSpacing or RowSpacing then reaches the live panel
            // without restyling.
            var itemsPanelFactory = new FrameworkElementFactory(typeof(ColumnMajorUniformToLargestGridLayout));
            // The binding uses this control as its Source rather than the DataContext, so the item
            // data context cannot redirect it.
            itemsPanelFactory.SetBinding(ColumnMajorUniformToLargestGridLayout.MaxColumnsProperty, new Binding() { Path = new PropertyPath(nameof(MaxColumns)), Source = this });
            itemsPanelFactory.SetBinding(ColumnMajorUniformToLargestGridLayout.ColumnSpacingProperty, new Binding() { Path = new PropertyPath(nameof(ColumnSpacing)), Source = this });
            itemsPanelFactory.SetBinding(ColumnMajorUniformToLargestGridLayout.RowSpacingProperty, new Binding() { Path = new PropertyPath(nameof(RowSpacing)), Source = this });
            ItemsPanel = new ItemsPanelTemplate(itemsPanelFactory);
        }

        static RadioButtons()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtons), new FrameworkPropertyMetadata(typeof(RadioButtons)));
        }

        /// <summary>
        /// Gets or sets the maximum column count that can exist when auto-columns are used.
        /// <para>When this property is set to zero, then the number of columns is automatically determined by the size of the container.</para>
        /// <para>Otherwise, the number of columns will be as set unless the container cannot accept that much columns due to size constraints, in which case, this property value will be ignored.</para>
        /// </summary>
        public int MaxColumns
        {
            get { return (int)GetValue(MaxColumnsProperty); }
            set { SetValue(MaxColumnsProperty, value); }
        }

        /// <summary>
        /// Gets or sets content to display when a <see cref="HeaderTemplate"/> property of the selector is specified.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header of the selector.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the column spacing between the buttons.
        /// </summary>
        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the row spacing between the buttons.
        /// </summary>
        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }
    }

    /// <summary>
    /// Represents a radio button control that stylized into a color of the Selector component.
    /// </summary>
    public class ColorRadioButton : RadioButton
    {
        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorRadioButton), new PropertyMetadata(Colors.Pink, OnColorPropertyChanged));

        /// <summary>
        /// Every brush property shares this callback, so changing the color or any of the six
        /// brushes recomputes all four template settings at once.
        /// </summary>
        private static void OnColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ColorRadioButton selector = (ColorRadioButton)obj;
            selector.RefreshSettings();
        }

        /// <summary>
        /// Identifies the <see cref="OverlayOnLightBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverlayOnLightBrushProperty = DependencyProperty.Register("OverlayOnLightBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OverlayOnDarkBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverlayOnDarkBrushProperty = DependencyProperty.Register("OverlayOnDarkBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CheckGlyphFillOnLightBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckGlyphFillOnLightBrushProperty = DependencyProperty.Register("CheckGlyphFillOnLightBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CheckGlyphStrokeOnLightBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckGlyphStrokeOnLightBrushProperty = DependencyProperty.Register("CheckGlyphStrokeOnLightBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CheckGlyphFillOnDarkBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckGlyphFillOnDarkBrushProperty = DependencyProperty.Register("CheckGlyphFillOnDarkBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CheckGlyphStrokeOnDarkBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckGlyphStrokeOnDarkBrushProperty = DependencyProperty.Register("CheckGlyphStrokeOnDarkBrush", typeof(Brush), typeof(ColorRadioButton), new PropertyMetadata(null, OnColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="TemplateSettings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplateSettingsProperty = DependencyProperty.Register("TemplateSettings", typeof(ColorRadioButtonTemplateSettings), typeof(ColorRadioButton), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorRadioButton"/> class.
        /// </summary>
        public ColorRadioButton()
        {
            // Each instance gets its own settings object, because RefreshSettings writes into it
            // and a shared default would leak one button's brushes into every other button.
            TemplateSettings = new ColorRadioButtonTemplateSettings();
        }

        static ColorRadioButton()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorRadioButton), new FrameworkPropertyMetadata(typeof(ColorRadioButton)));
        }

        /// <summary>
        /// Called when the template is loaded.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is optional. A template without a "RootGrid" element skips the
            // binding fix but still gets its brushes set.
            FrameworkElement rootPanel = GetTemplateChild("RootGrid") as FrameworkElement;
            if (rootPanel != null) Telranix.SolneVo.Controls.Helpers.VisualStateHelper.FixBindings(this, rootPanel);

            // Brushes are refreshed here as well as on property change, so a template applied
            // after Color was set still shows the current brushes.
            RefreshSettings();
        }

        /// <summary>
        /// Rebuilds all four template brushes from Color. Unset on-light or on-dark brushes stay
        /// null, so the template draws nothing for that part.
        /// </summary>
        private void RefreshSettings()
        {
            Color color = Color;

            // A new brush is created on every refresh instead of mutating the old one, so any
            // frozen or shared brush the template holds is left untouched.
            TemplateSettings.ColorBrush = new SolidColorBrush(color);
            // The dark branch picks the on-dark brushes and the other branch the on-light brushes.
            // Swapping them puts light glyphs on light colors.
            if (IsDarkColor(color))
            {
                TemplateSettings.CheckGlyphFill = CheckGlyphFillOnDarkBrush;
                TemplateSettings.CheckGlyphStroke = CheckGlyphStrokeOnDarkBrush;
                TemplateSettings.OverlayBrush = OverlayOnDarkBrush;
            }
            else
            {
                TemplateSettings.CheckGlyphFill = CheckGlyphFillOnLightBrush;
                TemplateSettings.CheckGlyphStroke = CheckGlyphStrokeOnLightBrush;
                TemplateSettings.OverlayBrush = OverlayOnLightBrush;
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the on-light overlay brush.
        /// </summary>
        public Brush OverlayOnLightBrush
        {
            get { return (Brush)GetValue(OverlayOnLightBrushProperty); }
            set { SetValue(OverlayOnLightBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the on-dark overlay brush.
        /// </summary>
        public Brush OverlayOnDarkBrush
        {
            get { return (Brush)GetValue(OverlayOnDarkBrushProperty); }
            set { SetValue(OverlayOnDarkBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the check glyph fill brush for light color.
        /// </summary>
        public Brush CheckGlyphFillOnLightBrush
        {
            get { return (Brush)GetValue(CheckGlyphFillOnLightBrushProperty); }
            set { SetValue(CheckGlyphFillOnLightBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the check glyph stroke brush for light color.
        /// </summary>
        public Brush CheckGlyphStrokeOnLightBrush
        {
            get { return (Brush)GetValue(CheckGlyphStrokeOnLightBrushProperty); }
            set { SetValue(CheckGlyphStrokeOnLightBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the check glyph fill brush for dark color.
        /// </summary>
        public Brush CheckGlyphFillOnDarkBrush
        {
            get { return (Brush)GetValue(CheckGlyphFillOnDarkBrushProperty); }
            set { SetValue(CheckGlyphFillOnDarkBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the check glyph stroke brush for dark color.
        /// </summary>
        public Brush CheckGlyphStrokeOnDarkBrush
        {
            get { return (Brush)GetValue(CheckGlyphStrokeOnDarkBrushProperty); }
            set { SetValue(CheckGlyphStrokeOnDarkBrushProperty, value); }
        }

        /// <summary>
        /// Gets the part settings.
        /// </summary>
        public ColorRadioButtonTemplateSettings TemplateSettings
        {
            get { return (ColorRadioButtonTemplateSettings)GetValue(TemplateSettingsProperty); }
            set { SetValue(TemplateSettingsProperty, value); }
        }

        /// <summary>
        /// Classifies a color as dark when its weighted luminance is at most 0.5. Alpha is ignored.
        /// </summary>
        private bool IsDarkColor(Color color)
        {
            // Calculate RGB own luminance
            // https://en.wikipedia.org/wiki/Relative_luminance
            // As used in Web Content Accessibility Guidelines (WCAG) 2.0 standard
            // https://www.w3.org/TR/WCAG20/#relativeluminancedef

            double R = (color.R <= 10) ? color.R / 3294.0 : Math.Pow(color.R / 269.0 + 0.0513, 2.4);
            // Channels at or below 10 use the linear branch. Above that, each channel is scaled
            // and raised to the 2.4 power: 255 gives about 0.998 and 128 gives about 0.215.
            double G = (color.G <= 10) ? color.G / 3294.0 : Math.Pow(color.G / 269.0 + 0.0513, 2.4);
            double B = (color.B <= 10) ? color.B / 3294.0 : Math.Pow(color.B / 269.0 + 0.0513, 2.4);
            // The weights sum to 1, so luminance ranges from 0 to about 1. White comes to about
            // 0.998 (light). Mid-gray 128,128,128 comes to about 0.215, so it counts as dark.
            double luminance = 0.2126 * R + 0.7152 * G + 0.0722 * B;

            // The threshold is inclusive, so a color at exactly 0.5 counts as dark.
            return luminance <= 0.5;
        }
    }
}
