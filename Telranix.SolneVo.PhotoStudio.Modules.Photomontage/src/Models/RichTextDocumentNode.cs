/*
 * Models a rich text block on the design surface. Its content is kept as a XAML string, alongside
 * background, border, padding and vertical alignment, and ApplyProperties copies all of these onto
 * the TextControl that ConvertToUIElement creates. The default values are static and shared by
 * every instance: the static constructor seeds them, UpdateDefaultValues takes them from one node,
 * and SetDefaults copies them onto a node.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

public class RichTextDocumentNode : Base2DDocumentNode
{
    /// <summary>
    /// Fixed once the static constructor has run, unlike defaultXaml, which UpdateDefaultValues and
    /// the DefaultXaml setter can replace.
    /// </summary>
    private static readonly string DefaultInitialXaml;
    private static readonly double InitialFontSizeValue;
    private string _xaml;
    private bool   _mIsCustom;

    /// <summary>
    /// Gets the initial XAML text.
    /// </summary>
    public static string InitialXaml
    {
        get { return DefaultInitialXaml;}
    }

    public static double InitialFontSize
    {
        get { return InitialFontSizeValue; }
    }

    private static string defaultXaml;
    protected static Brush  DefaultBackground;
    protected static Brush  DefaultBorderBrush;
    protected static Thickness DefaultBorderThickness;
    protected static Thickness DefaultPadding;

    public static string DefaultXaml
    {
        get { return defaultXaml; }
        set { defaultXaml = value; }
    }

    /// <summary>
    /// Determines if the text is customized or not.
    /// </summary>
    public bool IsCustom
    {
        get { return _mIsCustom; }
        set { _mIsCustom = value; }
    }

    /// <summary>
    /// Builds the placeholder document in a throwaway RichTextBox: 14-point Segoe UI in black, its
    /// starting content cleared, then the localized prompt appended. The saved result seeds both
    /// the changeable default XAML and the fixed initial XAML, and the editor's font size, 14,
    /// becomes InitialFontSize.
    /// </summary>
    static RichTextDocumentNode()
    {
        DefaultBackground          = Brushes.Transparent;
        DefaultBorderBrush         = Brushes.Black;
        DefaultBorderThickness     = new Thickness(0);
        DefaultPadding             = new Thickness(0);
        var editor = new RichTextBox
        {
            FontSize   = 14,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = Brushes.Black
        };
        // Clears the content the new editor starts with, so the prompt is the only text in the
        // document.
        editor.SelectAll();
        EditingCommands.Delete.Execute(null, editor);
        editor.AppendText(StringTable.ClickHereToEditText);
        var defaultTextStr = WpfHelper.SaveDocument(editor.Document, true);
        defaultXaml                = defaultTextStr;
        DefaultInitialXaml         = defaultTextStr;
        InitialFontSizeValue       = editor.FontSize;
    }

    /// <summary>
    /// Makes this node's formatting the template for later nodes. The XAML is parsed as a
    /// FlowDocument and all its blocks are removed, so the saved default keeps the document-level
    /// settings but no text. Brushes are cloned so that later edits to this node don't change the
    /// defaults.
    /// </summary>
    public override void UpdateDefaultValues()
    {
        base.UpdateDefaultValues();
        var doc = XamlReader.Parse(_xaml) as FlowDocument;
        doc.Blocks.Clear();
        defaultXaml            = XamlWriter.Save(doc);
        DefaultBackground      = Background?.CloneCurrentValue();
        DefaultBorderBrush     = BorderBrush?.CloneCurrentValue();
        DefaultBorderThickness = BorderThickness;
        DefaultPadding         = Padding;
    }

    public string Xaml
    {
        get { return _xaml; }
        set { _xaml = value; }
    }

    [TypeConverter(typeof(BrushConverter))]
    public Brush Background { get; set; }

    [TypeConverter(typeof(BrushConverter))]
    public Brush BorderBrush { get; set; }

    [TypeConverter(typeof(ThicknessConverter))]
    public Thickness BorderThickness { get; set; }

    [TypeConverter(typeof(ThicknessConverter))]
    public Thickness Padding { get; set; }

    public RichTextDocumentNode()
    {
    }

    private VerticalAlignment _verticalAlignment;

    public VerticalAlignment VerticalAlignment
    {
        get { return _verticalAlignment; }
        set { _verticalAlignment = value; }
    }

    /// <summary>
    /// Copies the shared defaults onto this node. Brushes are cloned so each node owns its own
    /// instance, and editing one node's brush leaves the defaults and the other nodes unchanged.
    /// </summary>
    protected override void SetDefaults()
    {
        Xaml       = defaultXaml;
        BorderThickness = DefaultBorderThickness;
        Padding         = DefaultPadding;
        Background      = DefaultBackground?.CloneCurrentValue();
        BorderBrush     = DefaultBorderBrush?.CloneCurrentValue();
        base.SetDefaults();
    }

    /// <summary>
    /// Applies the document properties on the given WPF node.
    /// </summary>
    /// <param name="element">WPF UI element</param>
    internal override UIElement ApplyProperties(UIElement element)
    {
        // The element is cast before the base call, so both steps see the same element. The base
        // result is returned whatever the element's type.
        var textControl = element as TextControl;
        var node        = base.ApplyProperties(element);
        if (textControl != null)
        {
            textControl.VerticalContentAlignment = VerticalAlignment;
            textControl.Background               = Background?.CloneCurrentValue();
            textControl.BorderBrush              = BorderBrush?.CloneCurrentValue();
            textControl.BorderThickness          = BorderThickness;
            textControl.Padding                  = Padding;
            // Null or empty XAML leaves the control's formatted text as it was.
            if (!string.IsNullOrEmpty(_xaml))
            {
                // A plain substring test: any XAML containing Hyperlink skips FormattedText, and
                // the node is stored in Tag instead.
                if (!_xaml.Contains("Hyperlink"))
                {
                    textControl.FormattedText = _xaml;
                }
                else
                {
                    // Item with hyperlink need to be handled externally
                    textControl.Tag = this;
                }
            }
        }
        return node;
    }

    /// <summary>
    /// Converts the document node to an WPF UI element.
    /// </summary>
    /// <param name="loader">The document loader</param>
    /// <returns>The created WPF UI element.</returns>
    public override UIElement ConvertToUIElement(IDocumentLoader loader)
    {
        // Display-only: with hit testing and focus turned off, the control takes neither mouse nor
        // keyboard input.
        var result = new TextControl
        {
            IsHitTestVisible = false,
            Focusable = false
        };
        return ApplyProperties(result);
    }

}
