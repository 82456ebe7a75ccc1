using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

//
// Summary:
//     The System.Windows.Controls.ContentPresenter pretty similar as System.Windows.Controls.Border,
//     but with two differentce :
//     1) Surface background color is available to use
//     2) Background of control decoration can be expanded beyond the surface (BackgroundSizing)
public class ContentPresenter : System.Windows.Controls.ContentPresenter
{
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.RecognizesMarkdown
    //     dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.RecognizesMarkdown
    //     dependency property.
    public static readonly System.Windows.DependencyProperty RecognizesMarkdownProperty = System.Windows.DependencyProperty.Register("RecognizesMarkdown", typeof(System.Boolean), typeof(ContentPresenter), new System.Windows.PropertyMetadata(false));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.FontSize dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.FontSize dependency
    //     property.
    public static readonly System.Windows.DependencyProperty FontSizeProperty = System.Windows.Documents.TextElement.FontSizeProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.FontStyle dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.FontStyle dependency
    //     property.
    public static readonly System.Windows.DependencyProperty FontStyleProperty = System.Windows.Documents.TextElement.FontStyleProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.FontStretch dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.FontStretch dependency
    //     property.
    public static readonly System.Windows.DependencyProperty FontStretchProperty = System.Windows.Documents.TextElement.FontStretchProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.FontWeight dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.FontWeight dependency
    //     property.
    public static readonly System.Windows.DependencyProperty FontWeightProperty = System.Windows.Documents.TextElement.FontWeightProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.FontFamily dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.FontFamily dependency
    //     property.
    public static readonly System.Windows.DependencyProperty FontFamilyProperty = System.Windows.Documents.TextElement.FontFamilyProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.TextWrapping dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.TextWrapping dependency
    //     property.
    public static readonly System.Windows.DependencyProperty TextWrappingProperty = System.Windows.Controls.TextBlock.TextWrappingProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.TextAlignment dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.TextAlignment
    //     dependency property.
    public static readonly System.Windows.DependencyProperty TextAlignmentProperty = System.Windows.Controls.TextBlock.TextAlignmentProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.TextTrimming dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.TextTrimming
    //     dependency property.
    public static readonly System.Windows.DependencyProperty TextTrimmingProperty = System.Windows.Controls.TextBlock.TextTrimmingProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.HorizontalContentAlignment
    //     dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.HorizontalContentAlignment
    //     dependency property.
    public static readonly System.Windows.DependencyProperty HorizontalContentAlignmentProperty = System.Windows.DependencyProperty.Register("HorizontalContentAlignment", typeof(System.Windows.HorizontalAlignment), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(System.Windows.HorizontalAlignment.Stretch, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.VerticalContentAlignment
    //     dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.VerticalContentAlignment
    //     dependency property.
    public static readonly System.Windows.DependencyProperty VerticalContentAlignmentProperty = System.Windows.DependencyProperty.Register("VerticalContentAlignment", typeof(System.Windows.VerticalAlignment), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(System.Windows.VerticalAlignment.Top, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.Foreground dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.Foreground dependency
    //     property.
    public static readonly System.Windows.DependencyProperty ForegroundProperty = System.Windows.Documents.TextElement.ForegroundProperty.AddOwner(typeof(ContentPresenter));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.ContentTransitions dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.ContentTransitions
    //     dependency property.
    public static readonly System.Windows.DependencyProperty ContentTransitionsProperty = System.Windows.DependencyProperty.Register("ContentTransitions", typeof(TransitionCollection), typeof(ContentPresenter), new System.Windows.PropertyMetadata((object)null));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.Background dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.Background dependency
    //     property.
    public static readonly System.Windows.DependencyProperty BackgroundProperty = System.Windows.Controls.Panel.BackgroundProperty.AddOwner(typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata((object)null, System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.BackgroundSizing dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.BackgroundSizing
    //     dependency property.
    public static readonly System.Windows.DependencyProperty BackgroundSizingProperty = System.Windows.DependencyProperty.Register("BackgroundSizing", typeof(Telranix.SolneVo.Controls.BackgroundSizing), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(Telranix.SolneVo.Controls.BackgroundSizing.InnerBorderEdge, System.Windows.FrameworkPropertyMetadataOptions.AffectsRender));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.BackgroundTransition dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.BackgroundTransition
    //     dependency property.
    public static readonly System.Windows.DependencyProperty BackgroundTransitionProperty = System.Windows.DependencyProperty.Register("BackgroundTransition", typeof(BrushTransition), typeof(ContentPresenter), new System.Windows.PropertyMetadata((object)null));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.ChildTransitions dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.ChildTransitions
    //     dependency property.
    public static readonly System.Windows.DependencyProperty ChildTransitionsProperty = System.Windows.DependencyProperty.Register("ChildTransitions", typeof(TransitionCollection), typeof(ContentPresenter), new System.Windows.PropertyMetadata((object)null));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.BorderThickness dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.BorderThickness
    //     dependency property.
    public static readonly System.Windows.DependencyProperty BorderThicknessProperty = System.Windows.DependencyProperty.Register("BorderThickness", typeof(System.Windows.Thickness), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(default(System.Windows.Thickness), System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender, new System.Windows.PropertyChangedCallback(OnClearPenCache)), new System.Windows.ValidateValueCallback(IsThicknessValid));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.CornerRadius dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.CornerRadius dependency
    //     property.
    public static readonly System.Windows.DependencyProperty CornerRadiusProperty = System.Windows.DependencyProperty.Register("CornerRadius", typeof(System.Windows.CornerRadius), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(default(System.Windows.CornerRadius), System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender), new System.Windows.ValidateValueCallback(IsCornerRadiusValid));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.Padding dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.Padding dependency
    //     property.
    public static readonly System.Windows.DependencyProperty PaddingProperty = System.Windows.DependencyProperty.Register("Padding", typeof(System.Windows.Thickness), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(default(System.Windows.Thickness), System.Windows.FrameworkPropertyMetadataOptions.AffectsMeasure | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender), new System.Windows.ValidateValueCallback(IsThicknessValid));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.BorderBrush dependency
    //     property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.BorderBrush dependency
    //     property.
    public static readonly System.Windows.DependencyProperty BorderBrushProperty = System.Windows.DependencyProperty.Register("BorderBrush", typeof(System.Windows.Media.Brush), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata((object)null, System.Windows.FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | System.Windows.FrameworkPropertyMetadataOptions.AffectsRender, new System.Windows.PropertyChangedCallback(OnClearPenCache)));
    //
    // Summary:
    //     Identifies the System.Windows.Controls.ContentPresenter.ClipTo dependency property.
    //
    // Returns:
    //     The identifier for the System.Windows.Controls.ContentPresenter.ClipTo dependency
    //     property.
    public static readonly System.Windows.DependencyProperty ClipToProperty = System.Windows.DependencyProperty.Register("ClipTo", typeof(Telranix.SolneVo.Controls.ClipMode), typeof(ContentPresenter), new System.Windows.FrameworkPropertyMetadata(Telranix.SolneVo.Controls.ClipMode.Default, System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange));
    //
    // Replaces the default template used for string content by a rich text block
    // bound to the text properties of this presenter.
    static ContentPresenter()
    {
        System.Windows.DataTemplate stringTemplate = new System.Windows.DataTemplate();
        System.Windows.FrameworkElementFactory textFactory = new System.Windows.FrameworkElementFactory(typeof(RichTextBlock));
        textFactory.SetValue(RichTextBlock.RecognizesMarkdownProperty, new System.Windows.TemplateBindingExtension(RecognizesMarkdownProperty));
        // The rich text block takes the presenter's Content through a template binding. Since this
        // template is chosen for string content, it receives the string itself.
        textFactory.SetValue(RichTextBlock.RichTextProperty, new System.Windows.TemplateBindingExtension(System.Windows.Controls.ContentPresenter.ContentProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.TextWrappingProperty, new System.Windows.TemplateBindingExtension(TextWrappingProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.FontSizeProperty, new System.Windows.TemplateBindingExtension(FontSizeProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.FontFamilyProperty, new System.Windows.TemplateBindingExtension(FontFamilyProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.FontStyleProperty, new System.Windows.TemplateBindingExtension(FontStyleProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.FontWeightProperty, new System.Windows.TemplateBindingExtension(FontWeightProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.ForegroundProperty, new System.Windows.TemplateBindingExtension(ForegroundProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.TextAlignmentProperty, new System.Windows.TemplateBindingExtension(TextAlignmentProperty));
        textFactory.SetValue(System.Windows.Controls.TextBlock.TextTrimmingProperty, new System.Windows.TemplateBindingExtension(TextTrimmingProperty));
        stringTemplate.VisualTree = textFactory;
        // The template is sealed so it cannot be changed after being shared by every presenter
        // that uses it.
        stringTemplate.Seal();
        // This writes the private static string template of the base WPF ContentPresenter, so
        // every presenter that reads that field gets the rich text block, not only instances of
        // this class. GetField returns null if no such field exists; the SetValue call would then
        // throw and the type initializer would fail, making this type unusable.
        typeof(System.Windows.Controls.ContentPresenter).GetField("s_StringTemplate", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, stringTemplate);
    }
    //
    // Get or sets the RecognizesMarkdown property. This dependency property
    // indicates if markdown should be recognized.
    //
    // Returns:
    //     A boolean, true if markdown should be recognized, false otherwise.
    public bool RecognizesMarkdown
    {
        get
        {
            return (bool)(System.Boolean)this.GetValue(RecognizesMarkdownProperty);
        }
        set
        {
            this.SetValue(RecognizesMarkdownProperty, value);
        }
    }
    //
    // Gets or sets the font size.
    //
    // Returns:
    //     The font size.
    public double FontSize
    {
        get
        {
            return (double)(System.Double)this.GetValue(FontSizeProperty);
        }
        set
        {
            this.SetValue(FontSizeProperty, value);
        }
    }
    //
    // Gets or sets the text font style.
    //
    // Returns:
    //     A System.Windows.FontStyle that specifies the font style. The default is System.Windows.FontStyles.Normal.
    public System.Windows.FontStyle FontStyle
    {
        get
        {
            return (System.Windows.FontStyle)this.GetValue(FontStyleProperty);
        }
        set
        {
            this.SetValue(FontStyleProperty, value);
        }
    }
    //
    // Gets or sets the degree to which a font is condensed or expanded on the screen.
    //
    // Returns:
    //     A System.Windows.FontStretch that specifies the degree to which a font is condensed
    //     or expanded on the screen. The default is System.Windows.FontStretches.Normal.
    public System.Windows.FontStretch FontStretch
    {
        get
        {
            return (System.Windows.FontStretch)this.GetValue(FontStretchProperty);
        }
        set
        {
            this.SetValue(FontStretchProperty, value);
        }
    }
    //
    // Gets or sets the degree of weight of the specified font.
    //
    // Returns:
    //     A System.Windows.FontWeight that specifies the weight of the font. The default
    //     is System.Windows.FontWeights.Normal. The following enumeration values are defined
    //     in the System.Windows.FontWeights class.System.Windows.FontWeights.Thin System.Windows.FontWeights.ExtraLight
    //     System.Windows.FontWeights.UltraLight System.Windows.FontWeights.Light System.Windows.FontWeights.Normal
    //     System.Windows.FontWeights.Regular System.Windows.FontWeights.Medium System.Windows.FontWeights.DemiBold
    //     System.Windows.FontWeights.SemiBold System.Windows.FontWeights.Bold System.Windows.FontWeights.ExtraBold
    //     System.Windows.FontWeights.UltraBold System.Windows.FontWeights.Black System.Windows.FontWeights.Heavy
    //     System.Windows.FontWeights.ExtraBlack System.Windows.FontWeights.UltraBlack.
    public System.Windows.FontWeight FontWeight
    {
        get
        {
            return (System.Windows.FontWeight)this.GetValue(FontWeightProperty);
        }
        set
        {
            this.SetValue(FontWeightProperty, value);
        }
    }
    //
    // Gets or sets the font used to display text in the control.
    //
    // Returns:
    //     The font family used to display text in the control. The default value depends
    //     on the user’s system, operating system version and culture settings.
    public System.Windows.Media.FontFamily FontFamily
    {
        get
        {
            return (System.Windows.Media.FontFamily)this.GetValue(FontFamilyProperty);
        }
        set
        {
            this.SetValue(FontFamilyProperty, value);
        }
    }
    /// <summary>
    /// One cached pen per side; the left pen also draws the whole outline when all four thicknesses
    /// are equal. They are rebuilt lazily in OnRender after OnClearPenCache drops them.
    /// </summary>
    private System.Windows.Media.Pen leftPen;
    private System.Windows.Media.Pen rightPen;
    private System.Windows.Media.Pen topPen;
    private System.Windows.Media.Pen bottomPen;
    /// <summary>
    /// Registered on BorderThickness and BorderBrush only: changing either discards all four pens
    /// so the next render builds them with the new brush and width.
    /// </summary>
    private static void OnClearPenCache(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        ContentPresenter presenter = (ContentPresenter)d;
        presenter.leftPen = null;
        presenter.rightPen = null;
        presenter.topPen = null;
        presenter.bottomPen = null;
    }
    //
    // Gets or sets a value that indicates how the text wraps within a System.Windows.Controls.ContentPresenter.
    //
    // Returns:
    //     A System.Windows.TextWrapping that indicates how the text wraps.
    //     The default is System.Windows.TextWrapping.NoWrap.
    public System.Windows.TextWrapping TextWrapping
    {
        get
        {
            return (System.Windows.TextWrapping)this.GetValue(TextWrappingProperty);
        }
        set
        {
            this.SetValue(TextWrappingProperty, value);
        }
    }
    //
    // Gets or sets the horizontal alignment of the text.
    //
    // Returns:
    //     A System.Windows.TextAlignment that indicates the text alignment.
    //     The default is System.Windows.TextAlignment.Left.
    public System.Windows.TextAlignment TextAlignment
    {
        get
        {
            return (System.Windows.TextAlignment)this.GetValue(TextAlignmentProperty);
        }
        set
        {
            this.SetValue(TextAlignmentProperty, value);
        }
    }
    //
    // Gets or sets text trimming behavior when text overflows the width of its container.
    //
    // Returns:
    //     A System.Windows.TextTrimming value that indicates how text is trimmed. The default
    //     is System.Windows.TextTrimming.None.
    public System.Windows.TextTrimming TextTrimming
    {
        get
        {
            return (System.Windows.TextTrimming)this.GetValue(TextTrimmingProperty);
        }
        set
        {
            this.SetValue(TextTrimmingProperty, value);
        }
    }
    //
    // Gets or sets the horizontal alignment characteristics applied to the content that
    // exists within a System.Windows.Controls.ContentPresenter.
    //
    // Returns:
    //     A System.Windows.HorizontalAlignment value that indicates how an object is horizontally
    //     aligned within a System.Windows.Controls.ContentPresenter. The default value
    //     is System.Windows.HorizontalAlignment.Stretch.
    public System.Windows.HorizontalAlignment HorizontalContentAlignment
    {
        get
        {
            return (System.Windows.HorizontalAlignment)this.GetValue(HorizontalContentAlignmentProperty);
        }
        set
        {
            this.SetValue(HorizontalContentAlignmentProperty, value);
        }
    }
    //
    // Gets or sets the vertical alignment characteristics applied to the content that
    // exists within a System.Windows.Controls.ContentPresenter.
    //
    // Returns:
    //     A System.Windows.VerticalAlignment value that indicates how an object is vertically
    //     aligned within a System.Windows.Controls.ContentPresenter. The default is System.Windows.VerticalAlignment.Top.
    public System.Windows.VerticalAlignment VerticalContentAlignment
    {
        get
        {
            return (System.Windows.VerticalAlignment)this.GetValue(VerticalContentAlignmentProperty);
        }
        set
        {
            this.SetValue(VerticalContentAlignmentProperty, value);
        }
    }
    //
    // Gets or sets a brush that describes the foreground color.
    //
    // Returns:
    //     Value of ContentPresenter Foreground property.
    public System.Windows.Media.Brush Foreground
    {
        get
        {
            return (System.Windows.Media.Brush)this.GetValue(ForegroundProperty);
        }
        set
        {
            this.SetValue(ForegroundProperty, value);
        }
    }
    //
    // Gets or sets collection of animations that should animate how new content appears
    // in the content presenter control.
    //
    // Returns:
    //     The animations that should be used when updating the presenter control content.
    public TransitionCollection ContentTransitions
    {
        get
        {
            return (TransitionCollection)this.GetValue(ContentTransitionsProperty);
        }
        set
        {
            this.SetValue(ContentTransitionsProperty, value);
        }
    }
    //
    // Gets or sets a brush that describes the background of a control.
    //
    // Returns:
    //     A brush that describes the background of a control. The default is null.
    public System.Windows.Media.Brush Background
    {
        get
        {
            return (System.Windows.Media.Brush)this.GetValue(BackgroundProperty);
        }
        set
        {
            this.SetValue(BackgroundProperty, value);
        }
    }
    //
    // Gets or sets a value indicating whether the centerpoint of the System.Windows.Controls.ContentPresenter.Background
    // fills the outer edge or inner edge of the border.
    //
    // Returns:
    //     A BackgroundSizing value that indicates how far the background extends within a
    //     System.Windows.Controls.ContentPresenter border.
    public Telranix.SolneVo.Controls.BackgroundSizing BackgroundSizing
    {
        get
        {
            return (Telranix.SolneVo.Controls.BackgroundSizing)this.GetValue(BackgroundSizingProperty);
        }
        set
        {
            this.SetValue(BackgroundSizingProperty, value);
        }
    }
    //
    // Gets or sets the transition property used for background animations.
    //
    // Returns:
    //     The animations that should be used when updating the presenter control Background
    //     color.
    public BrushTransition BackgroundTransition
    {
        get
        {
            return (BrushTransition)this.GetValue(BackgroundTransitionProperty);
        }
        set
        {
            this.SetValue(BackgroundTransitionProperty, value);
        }
    }
    //
    // Gets or sets collection of animations that should be used when new child is added
    // or removed from visual tree.
    //
    // Returns:
    //     The animations that should be used when new child is added or removed from visual
    //     tree.
    public TransitionCollection ChildTransitions
    {
        get
        {
            return (TransitionCollection)this.GetValue(ChildTransitionsProperty);
        }
        set
        {
            this.SetValue(ChildTransitionsProperty, value);
        }
    }
    //
    // Gets or sets the border thickness of a border.
    //
    // Returns:
    //     Value of ContentPresenter BorderThickness property.
    public System.Windows.Thickness BorderThickness
    {
        get
        {
            return (System.Windows.Thickness)this.GetValue(BorderThicknessProperty);
        }
        set
        {
            this.SetValue(BorderThicknessProperty, value);
        }
    }
    private static System.Boolean IsThicknessValid(System.Object value)
    {
        // A false result makes SetValue throw ArgumentException, so a rejected thickness never
        // reaches measure or render.
        return ((System.Windows.Thickness)value).IsValid(false, false, false, false);
    }
    //
    // Gets or sets the CornerRadius of a border.
    //
    // Returns:
    //     Value of ContentPresenter CornerRadius property.
    public System.Windows.CornerRadius CornerRadius
    {
        get
        {
            return (System.Windows.CornerRadius)this.GetValue(CornerRadiusProperty);
        }
        set
        {
            this.SetValue(CornerRadiusProperty, value);
        }
    }
    private static System.Boolean IsCornerRadiusValid(System.Object value)
    {
        // Same rule for corner radii: a value the helper rejects makes SetValue throw before
        // layout sees it.
        return ((System.Windows.CornerRadius)value).IsValid(false, false, false, false);
    }
    //
    // Gets or sets the border Padding of a border.
    //
    // Returns:
    //     Value of ContentPresenter Padding property.
    public System.Windows.Thickness Padding
    {
        get
        {
            return (System.Windows.Thickness)this.GetValue(PaddingProperty);
        }
        set
        {
            this.SetValue(PaddingProperty, value);
        }
    }
    //
    // Gets or sets a brush that describes the border background of a control.
    //
    // Returns:
    //     A brush that describes the border background of a control. The default is null.
    public System.Windows.Media.Brush BorderBrush
    {
        get
        {
            return (System.Windows.Media.Brush)this.GetValue(BorderBrushProperty);
        }
        set
        {
            this.SetValue(BorderBrushProperty, value);
        }
    }
    //
    // Measures the size of the System.Windows.Controls.ContentPresenter control in preparation
    // for arranging it during the System.Windows.Controls.ContentPresenter.ArrangeOverride(System.Windows.Size)
    // pass.
    //
    // Parameters:
    //   constraint:
    //     Size available
    //
    // Returns:
    //     Desired size
    protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
    {
        // Only the first visual child, the root of the applied template, is measured and arranged;
        // any other children are ignored.
        System.Windows.UIElement child = System.Windows.Media.VisualTreeHelper.GetChildrenCount(this) > 0
            ? System.Windows.Media.VisualTreeHelper.GetChild(this, 0) as System.Windows.UIElement
            : null;
        System.Windows.Size desiredSize = new System.Windows.Size();
        System.Windows.Thickness borderThickness = BorderThickness;
        // Border thickness is snapped to device pixels at the current DPI when layout rounding
        // applies. ArrangeOverride repeats the same test and rounding, so both passes must stay in
        // step or the child is measured and placed against different insets.
        if (UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
        {
            System.Windows.DpiScale dpi = this.GetDpi();
            borderThickness = new System.Windows.Thickness(
                Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX),
                Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY),
                Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX),
                Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
        }
        System.Windows.Size borderSize = borderThickness.Collapse();
        System.Windows.Size paddingSize = Padding.Collapse();
        // With no child the desired size is just border plus padding.
        if (child == null)
        {
            desiredSize = new System.Windows.Size(borderSize.Width + paddingSize.Width, borderSize.Height + paddingSize.Height);
        }
        else
        {
            System.Windows.Size borderAndPadding = new System.Windows.Size(borderSize.Width + paddingSize.Width, borderSize.Height + paddingSize.Height);
            // The clamp keeps the child constraint from going negative, since a Size with a
            // negative dimension throws. Example: 10 wide available and 16 taken by border and
            // padding gives the child 0, not -6. An infinite constraint stays infinite.
            System.Windows.Size childConstraint = new System.Windows.Size(
                System.Math.Max(0.0, constraint.Width - borderAndPadding.Width),
                System.Math.Max(0.0, constraint.Height - borderAndPadding.Height));
            child.Measure(childConstraint);
            System.Windows.Size childSize = child.DesiredSize;
            // The desired size can exceed the constraint when the child wants more; it is returned
            // unclamped and the parent decides.
            desiredSize.Width = childSize.Width + borderAndPadding.Width;
            desiredSize.Height = childSize.Height + borderAndPadding.Height;
        }
        return desiredSize;
    }
    //
    // When overridden in a derived class, positions child elements and determines a size
    // for a System.Windows.Controls.ContentPresenter derived class. Implement this method
    // to define the position of child elements.
    //
    // Parameters:
    //   arrangeSize:
    //     final area within the parent that this object should use to arrange itself and
    //     children.
    //
    // Returns:
    //     The actual size that is used after the element is arranged in layout.
    protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
    {
        System.Windows.Thickness borderThickness = BorderThickness;
        if (UseLayoutRounding && !Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
        {
            System.Windows.DpiScale dpi = this.GetDpi();
            borderThickness = new System.Windows.Thickness(
                Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX),
                Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY),
                Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX),
                Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
        }
        System.Windows.Rect outerRect = new System.Windows.Rect(arrangeSize);
        // The inner rectangle is the area inside the border; the content rectangle is that area
        // minus the padding. The child is placed in the content rectangle, while background and
        // clipping use the inner one.
        System.Windows.Rect innerRect = Grid.DeflateRect(outerRect, borderThickness);
        System.Windows.Rect contentRect = Grid.DeflateRect(innerRect, Padding);
        System.Windows.UIElement child = System.Windows.Media.VisualTreeHelper.GetChildrenCount(this) > 0
            ? System.Windows.Media.VisualTreeHelper.GetChild(this, 0) as System.Windows.UIElement
            : null;
        if (child != null)
        {
            System.Windows.Size childSize = child.DesiredSize;
            System.Windows.Rect childRect = contentRect;
            // Stretch falls through and keeps the full content rectangle. Center example: content
            // 100 wide and child 60 gives X offset 20. A child wider than the content gets a
            // negative offset and overflows equally on both sides, left to the clip.
            switch (HorizontalContentAlignment)
            {
                case System.Windows.HorizontalAlignment.Left:
                    childRect.Width = childSize.Width;
                    break;
                case System.Windows.HorizontalAlignment.Center:
                    childRect.X = contentRect.X + (childRect.Width - childSize.Width) * 0.5;
                    childRect.Width = childSize.Width;
                    break;
                case System.Windows.HorizontalAlignment.Right:
                    childRect.X = contentRect.X + (childRect.Width - childSize.Width);
                    childRect.Width = childSize.Width;
                    break;
            }
            // The default here is Top, unlike Stretch for horizontal alignment, so by default the
            // child gets its desired height rather than the full height.
            switch (VerticalContentAlignment)
            {
                case System.Windows.VerticalAlignment.Top:
                    childRect.Height = childSize.Height;
                    break;
                case System.Windows.VerticalAlignment.Center:
                    childRect.Y = contentRect.Y + (childRect.Height - childSize.Height) * 0.5;
                    childRect.Height = childSize.Height;
                    break;
                case System.Windows.VerticalAlignment.Bottom:
                    childRect.Y = contentRect.Y + (childRect.Height - childSize.Height);
                    childRect.Height = childSize.Height;
                    break;
            }
            child.Arrange(childRect);
        }
        System.Windows.CornerRadius cornerRadius = CornerRadius;
        System.Windows.Media.Brush borderBrush = BorderBrush;
        // Corners with different radii cannot be drawn with DrawRoundedRectangle, which takes a
        // single radius, so they always go through the precomputed geometries.
        useComplexRender = !Grid.IsUniformCornerRadius(cornerRadius);
        if (!useComplexRender && borderBrush != null)
        {
            System.Windows.Media.SolidColorBrush solidBrush = borderBrush as System.Windows.Media.SolidColorBrush;
            System.Boolean uniformThickness = borderThickness.IsUniform();
            // Non-solid brushes, and semi-transparent solid brushes with uneven thickness, always
            // take the geometry path. Otherwise only a rounded outer corner with uneven thickness
            // does. Example: opaque solid brush, thickness 1,2,1,2, radius 4 gives complex; the
            // same with radius 0 gives four straight lines. So the line-drawing branch below only
            // sees uneven thickness with an opaque solid brush, where overlapping corner strokes
            // cannot show.
            useComplexRender = ((solidBrush != null && (solidBrush.Color.A >= 255 || uniformThickness)) ? !DoubleUtil.IsZero(cornerRadius.TopLeft) && !uniformThickness : true);
        }
        if (useComplexRender)
        {
            // The false flag asks for the radius of the inner edge of the border, and true (used
            // for the outer shape) for the outer edge. The inner shape gets the smaller rounding
            // so it follows the inside of the band.
            Border.InnerCornerRadius innerRadius = new Border.InnerCornerRadius(cornerRadius, borderThickness, false);
            System.Windows.Media.StreamGeometry innerGeometry = null;
            // A zero-width or zero-height inner area, for example when the border consumes the
            // whole control, yields no background geometry at all rather than an empty one.
            // OnRender skips the background when this is null.
            if (!DoubleUtil.IsZero(innerRect.Width) && !DoubleUtil.IsZero(innerRect.Height))
            {
                innerGeometry = new System.Windows.Media.StreamGeometry();
                using (System.Windows.Media.StreamGeometryContext context = innerGeometry.Open())
                    Border.GenerateGeometry(context, innerRect, innerRadius);
                innerGeometry.Freeze();
                // These fields are produced during arrange and only read by OnRender, so rendering
                // reflects the border and corner values from the last arrange pass.
                backgroundGeometry = innerGeometry;
            }
            else
            {
                backgroundGeometry = null;
            }
            if (!DoubleUtil.IsZero(outerRect.Width) && !DoubleUtil.IsZero(outerRect.Height))
            {
                Border.InnerCornerRadius outerRadius = new Border.InnerCornerRadius(cornerRadius, borderThickness, true);
                System.Windows.Media.StreamGeometry outerGeometry = new System.Windows.Media.StreamGeometry();
                using (System.Windows.Media.StreamGeometryContext context = outerGeometry.Open())
                {
                    Border.GenerateGeometry(context, outerRect, outerRadius);
                    // Putting the inner outline into the same geometry as the outer one makes it a
                    // hole under the even-odd fill rule StreamGeometry uses by default, so
                    // BorderBrush fills only the band between them. When the inner area is empty,
                    // the border geometry is the whole outer shape.
                    if (innerGeometry != null)
                        Border.GenerateGeometry(context, innerRect, innerRadius);
                }
                outerGeometry.Freeze();
                borderGeometry = outerGeometry;
            }
            else
            {
                borderGeometry = null;
            }
        }
        else
        {
            backgroundGeometry = null;
            borderGeometry = null;
        }
        // The clip is recomputed on every arrange; ClipTo is registered as affecting arrange so a
        // change to it re-runs this.
        Border.ApplyClip(this, ClipTo, borderThickness, outerRect, innerRect, cornerRadius);
        // The full arrange size is always taken, regardless of the child's size.
        return arrangeSize;
    }
    //
    // Gets or sets value indicating whether to clip child pane to inner border edge,
    // outer edge, or not clip it at all
    //
    // Returns: ClipMode value, indicating whether to clip child pane.
    public Telranix.SolneVo.Controls.ClipMode ClipTo
    {
        get
        {
            return (Telranix.SolneVo.Controls.ClipMode)this.GetValue(ClipToProperty);
        }
        set
        {
            this.SetValue(ClipToProperty, value);
        }
    }
    /// <summary>
    /// Written by ArrangeOverride and read by OnRender; useComplexRender selects which of the two
    /// drawing paths OnRender takes.
    /// </summary>
    private System.Windows.Media.StreamGeometry borderGeometry;
    private System.Windows.Media.StreamGeometry backgroundGeometry;
    private System.Boolean useComplexRender;
    //
    // Draws the border and the background.
    protected override void OnRender(System.Windows.Media.DrawingContext dc)
    {
        Boolean useLayoutRounding = UseLayoutRounding;
        System.Windows.DpiScale dpi = this.GetDpi();
        // The geometry path fills shapes only and never uses the cached pens; it returns early so
        // the line-drawing code below never runs for it.
        if (useComplexRender)
        {
            System.Windows.Media.StreamGeometry outerGeometry = borderGeometry;
            System.Windows.Media.Brush brush;
            if (BackgroundSizing == Telranix.SolneVo.Controls.BackgroundSizing.InnerBorderEdge)
            {
                // In inner-edge mode the border band and the background do not overlap, so the two
                // fills can be drawn in either order.
                if (outerGeometry != null && (brush = BorderBrush) != null)
                    dc.DrawGeometry(brush, null, outerGeometry);
                System.Windows.Media.StreamGeometry innerGeometry = backgroundGeometry;
                if (innerGeometry != null && (brush = Background) != null)
                    dc.DrawGeometry(brush, null, innerGeometry);
            }
            else
            {
                // In outer-edge mode the background is drawn first so the border paints over it;
                // swapping these two draws would hide the border.
                if (outerGeometry != null && (brush = Background) != null)
                {
                    // Removing the figure at index 1 drops the inner outline that was added after
                    // the outer one. The background then covers the whole outer shape, border band
                    // included. The count check is needed because that second figure only exists
                    // when the inner rectangle is non-empty.
                    System.Windows.Media.PathGeometry outerOnly = new System.Windows.Media.PathGeometry();
                    outerOnly.AddGeometry(outerGeometry);
                    if (outerOnly.Figures.Count > 1)
                        outerOnly.Figures.RemoveAt(1);
                    dc.DrawGeometry(brush, null, outerOnly);
                }
                if (outerGeometry != null && (brush = BorderBrush) != null)
                    dc.DrawGeometry(brush, null, outerGeometry);
            }
            return;
        }
        System.Windows.Thickness borderThickness = BorderThickness;
        System.Windows.CornerRadius cornerRadius = CornerRadius;
        // Only TopLeft is read because this branch is only reached when all four corner radii are
        // equal.
        System.Double outerCornerRadius = cornerRadius.TopLeft;
        System.Boolean roundedCorners = !DoubleUtil.IsZero(outerCornerRadius);
        System.Windows.Media.Brush background = Background;
        System.Windows.Media.Brush borderBrush;
        // The background is drawn before the border here, so the strokes that follow paint over
        // it.
        if (BackgroundSizing == Telranix.SolneVo.Controls.BackgroundSizing.OuterBorderEdge && background != null && RenderSize.Width > 0.0 && RenderSize.Height > 0.0)
        {
            if (roundedCorners)
            {
                // A background reaching the outer edge is rounded with the outer-edge radius so it
                // matches the outside of the border.
                System.Double radius = new Border.InnerCornerRadius(cornerRadius, borderThickness, true).TopLeft;
                dc.DrawRoundedRectangle(background, null, new System.Windows.Rect(RenderSize), radius, radius);
            }
            else
            {
                dc.DrawRectangle(background, null, new System.Windows.Rect(RenderSize));
            }
        }
        if (!borderThickness.IsZero() && (borderBrush = BorderBrush) != null)
        {
            System.Windows.Media.Pen pen = this.leftPen;
            if (pen == null)
            {
                pen = new System.Windows.Media.Pen();
                pen.Brush = borderBrush;
                // Vertical sides round with the horizontal DPI scale and horizontal sides with the
                // vertical one, matching the axis each thickness spans.
                if (useLayoutRounding)
                {
                    pen.Thickness = Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX);
                }
                else
                {
                    pen.Thickness = borderThickness.Left;
                }
                // A pen can only be frozen when its brush is frozen; freezing otherwise would
                // throw, so an unfrozen brush leaves the pen unfrozen.
                if (borderBrush.IsFrozen) { pen.Freeze(); }
                this.leftPen = pen;
            }
            if (borderThickness.IsUniform())
            {
                // A stroke is centred on its path, so insetting by half the width keeps it inside
                // the control. Example: thickness 2 on 100x40 draws the rectangle from (1,1) to
                // (99,39).
                System.Double halfThickness = pen.Thickness * 0.5;
                System.Windows.Rect rect = new System.Windows.Rect(new System.Windows.Point(halfThickness, halfThickness), new System.Windows.Point(RenderSize.Width - halfThickness, RenderSize.Height - halfThickness));
                if (roundedCorners) { dc.DrawRoundedRectangle(null, pen, rect, outerCornerRadius, outerCornerRadius); }
                else { dc.DrawRectangle(null, pen, rect); }
            }
            else
            {
                // Each side is a separate line running the full width or height, so adjacent
                // strokes overlap at the corners. This path only gets an opaque solid brush, so
                // the overlap does not show.
                if (DoubleUtil.GreaterThan(borderThickness.Left, 0.0))
                {
                    System.Double halfThickness = pen.Thickness * 0.5;
                    dc.DrawLine(pen, new System.Windows.Point(halfThickness, 0.0), new System.Windows.Point(halfThickness, RenderSize.Height));
                }
                if (DoubleUtil.GreaterThan(borderThickness.Right, 0.0))
                {
                    pen = this.rightPen;
                    if (pen == null)
                    {
                        pen = new System.Windows.Media.Pen();
                        pen.Brush = borderBrush;
                        if (useLayoutRounding)
                        {
                            pen.Thickness = Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX);
                        }
                        else
                        {
                            pen.Thickness = borderThickness.Right;
                        }
                        if (borderBrush.IsFrozen) { pen.Freeze(); }
                        this.rightPen = pen;
                    }
                    System.Double halfThickness = pen.Thickness * 0.5;
                    dc.DrawLine(pen, new System.Windows.Point(RenderSize.Width - halfThickness, 0.0), new System.Windows.Point(RenderSize.Width - halfThickness, RenderSize.Height));
                }
                if (DoubleUtil.GreaterThan(borderThickness.Top, 0.0))
                {
                    pen = this.topPen;
                    if (pen == null)
                    {
                        pen = new System.Windows.Media.Pen();
                        pen.Brush = borderBrush;
                        if (useLayoutRounding)
                        {
                            pen.Thickness = Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY);
                        }
                        else
                        {
                            pen.Thickness = borderThickness.Top;
                        }
                        if (borderBrush.IsFrozen) { pen.Freeze(); }
                        this.topPen = pen;
                    }
                    System.Double halfThickness = pen.Thickness * 0.5;
                    dc.DrawLine(pen, new System.Windows.Point(0.0, halfThickness), new System.Windows.Point(RenderSize.Width, halfThickness));
                }
                if (DoubleUtil.GreaterThan(borderThickness.Bottom, 0.0))
                {
                    pen = this.bottomPen;
                    if (pen == null)
                    {
                        pen = new System.Windows.Media.Pen();
                        pen.Brush = borderBrush;
                        if (useLayoutRounding)
                        {
                            pen.Thickness = Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY);
                        }
                        else
                        {
                            pen.Thickness = borderThickness.Bottom;
                        }
                        if (borderBrush.IsFrozen) { pen.Freeze(); }
                        this.bottomPen = pen;
                    }
                    System.Double halfThickness = pen.Thickness * 0.5;
                    dc.DrawLine(pen, new System.Windows.Point(0.0, RenderSize.Height - halfThickness), new System.Windows.Point(RenderSize.Width, RenderSize.Height - halfThickness));
                }
            }
        }
        // The inner background is drawn after the border; it starts where the border ends, so
        // neither covers the other.
        if (BackgroundSizing == Telranix.SolneVo.Controls.BackgroundSizing.InnerBorderEdge
            && background != null)
        {
            System.Windows.Point p0;
            System.Windows.Point p1;

            if (!useLayoutRounding)
            {
                p0 = new System.Windows.Point(borderThickness.Left, borderThickness.Top);
                p1 = new System.Windows.Point(RenderSize.Width - borderThickness.Right, RenderSize.Height - borderThickness.Bottom);
            }
            else
            {
                // The near corner is always offset by the rounded left and top thickness so the
                // background starts exactly where the rounded border stroke ends.
                p0 = new System.Windows.Point(
                    Border.RoundLayoutValue(borderThickness.Left, dpi.DpiScaleX),
                    Border.RoundLayoutValue(borderThickness.Top, dpi.DpiScaleY));

                // The two modes place the far corner differently: one rounds the final coordinate,
                // the other subtracts the rounded thickness from the size. The second keeps the
                // gap to the right and bottom edges equal to the pixel-snapped border width.
                if (Border.DoNotApplyLayoutRoundingToMarginsAndBorderThickness)
                {
                    p1 = new System.Windows.Point(
                        Border.RoundLayoutValue(RenderSize.Width - borderThickness.Right, dpi.DpiScaleX),
                        Border.RoundLayoutValue(RenderSize.Height - borderThickness.Bottom, dpi.DpiScaleY));
                }
                else
                {
                    p1 = new System.Windows.Point(
                        RenderSize.Width - Border.RoundLayoutValue(borderThickness.Right, dpi.DpiScaleX),
                        RenderSize.Height - Border.RoundLayoutValue(borderThickness.Bottom, dpi.DpiScaleY));
                }
            }

            // When the border thicknesses add up to the size or more, the corners meet or cross.
            // Rect(Point, Point) would then normalise them into a rectangle drawn over the border,
            // so nothing is drawn.
            if (p1.X > p0.X && p1.Y > p0.Y)
            {
                if (roundedCorners)
                {
                    // The inner background uses the inner-edge radius so its rounding follows the
                    // inside of the border.
                    System.Double innerCornerRadius =
                        new Border.InnerCornerRadius(cornerRadius, borderThickness, false).TopLeft;

                    dc.DrawRoundedRectangle(
                        background,
                        null,
                        new System.Windows.Rect(p0, p1),
                        innerCornerRadius,
                        innerCornerRadius);
                }
                else
                {
                    dc.DrawRectangle(
                        background,
                        null,
                        new System.Windows.Rect(p0, p1));
                }
            }
        }

    }
}
