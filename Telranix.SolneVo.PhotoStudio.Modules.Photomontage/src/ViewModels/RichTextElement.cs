/*
 * Keeps a text element's formatted text in step between the XAML stored on its document node and a
 * SimpleTextControl proxy that holds the live, editable document. Formatting properties set from
 * the property bar are applied to the proxy, and the proxy's XAML is then written back to the
 * node. In the other direction, formatting values are read either from the proxy's current
 * selection or from the whole stored document. Two reentrancy flags keep these paths from feeding
 * each other: one guards XAML transfers and the other guards formatting transfers. OnInitialized
 * wires the proxy by instantiating it, binding it to this element, loading the XAML and hooking
 * its events.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

public class RichTextElement : Base2DElement
{
    /// <summary>
    /// Set while XAML is copied between the node and the proxy, so the Xaml setter does not hand
    /// the string straight back to the proxy it was just read from.
    /// </summary>
    private bool _internalXamlUpdate;

    /// <summary>
    /// Set while formatting values are read or applied. While it is set, the formatting setters
    /// only store the value and raise change notification, and they do not touch the proxy.
    /// </summary>
    private bool _internalPropertyUpdate;

    /// <summary>
    /// Snapshot of Xaml, taken only when edit mode is switched on.
    /// </summary>
    private string _initialXaml;

    private bool _isInEditMode;

    private TextControl _textControl;

    private int _fontDecrease;

    private int _fontIncrease;

    private SimpleTextControl _textEditProxy;

    /// <summary>
    /// These formatting fields are nullable, and null means unset or not uniform over the text they
    /// were read from. The proxy is not touched for a null value.
    /// </summary>
    private TextAlignment? _textAlignment;

    private FontFamily _fontFamily;

    private double? _fontSize;

    private Brush _foreground;

    private bool? _isItalic;

    private bool? _isBold;

    /// <summary>
    /// The proxy is created here but is not instantiated, bound or subscribed until OnInitialized.
    /// </summary>
    public RichTextElement()
    {
        TextEditProxy = new SimpleTextControl(this);
    }

    /// <summary>
    /// The value is only stored. The attribute describes a command-type property bar entry tied to
    /// the FontDecrease command of PhotomontageCommands.
    /// </summary>
    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Command, ToolTip = "PhotomontageCommands_FontDecreaseText", Icon = "fontsize_decrease.svg!", Command = "FontDecrease", CommandSource = typeof(PhotomontageCommands), StringTable = typeof(StringTable), Priority = 10)]
    public int FontDecrease
    {
        get
        {
            return _fontDecrease;
        }
        set
        {
            _fontDecrease = value;
        }
    }

    /// <summary>
    /// Same pattern as FontDecrease, tied to the FontIncrease command.
    /// </summary>
    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Command, ToolTip = "PhotomontageCommands_FontIncreaseText", Icon = "fontsize_increase.svg!", Command = "FontIncrease", CommandSource = typeof(PhotomontageCommands), StringTable = typeof(StringTable), Priority = 11)]
    public int FontIncreate
    {
        get
        {
            return _fontIncrease;
        }
        set
        {
            _fontIncrease = value;
        }
    }

    /// <summary>
    /// The text lives on the node. An equal string is ignored; otherwise the new XAML is also
    /// pushed into the proxy, unless a XAML transfer is already running.
    /// </summary>
    public string Xaml
    {
        get
        {
            return DocumentNode.Xaml;
        }
        set
        {
            if (DocumentNode.Xaml != value)
            {
                DocumentNode.Xaml = value;
                RaisePropertyChanged("Xaml");
                SetTextProxyXaml();
            }
        }
    }

    public string InitialXaml
    {
        get
        {
            return _initialXaml;
        }
        private set
        {
            _initialXaml = value;
        }
    }

    /// <summary>
    /// Work happens only on a real change, which SetAndRaisePropertyChanged reports. Switching on
    /// snapshots InitialXaml, and switching off copies the proxy's text into the node through
    /// CaptureXaml.
    /// </summary>
    public bool IsInEditMode
    {
        get
        {
            return _isInEditMode;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _isInEditMode, value, "IsInEditMode"))
            {
                if (_isInEditMode)
                {
                    InitialXaml = Xaml;
                }
                else
                {
                    CaptureXaml();
                }
            }
        }
    }

    public bool IsEditable => true;

    public TextControl TextControl
    {
        get
        {
            return _textControl;
        }
        set
        {
            _textControl = value;
        }
    }

    /// <summary>
    /// Replacing the proxy unhooks the old one's events and clears its bindings. The new proxy is
    /// neither subscribed nor bound here, since OnInitialized does that. Setting null, as
    /// DisposeManagedResources does, only detaches.
    /// </summary>
    public SimpleTextControl TextEditProxy
    {
        get
        {
            return _textEditProxy;
        }
        set
        {
            if (_textEditProxy != value)
            {
                if (_textEditProxy != null)
                {
                    _textEditProxy.TextChanged -= OnTextChanged;
                    _textEditProxy.SelectionChanged -= OnSelectionChanged;
                    BindingOperations.ClearAllBindings(_textEditProxy);
                }
                _textEditProxy = value;
                RaisePropertyChanged("TextEditProxy");
            }
        }
    }

    /// <summary>
    /// The base node must be a RichTextDocumentNode, or this cast throws InvalidCastException.
    /// </summary>
    protected RichTextDocumentNode DocumentNode => (RichTextDocumentNode)base.DocumentNode;

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.TextAlignment, ToolTip = "Property_TextAlignment", StringTable = typeof(StringTable), Priority = 6)]
    public TextAlignment? TextAlignment
    {
        get
        {
            return _textAlignment;
        }
        set
        {
            // The proxy is reached only for an outside change. Changes made by CaptureFormatting
            // or ReadFormatting arrive with the flag set and are only stored. After applying, the
            // proxy's XAML becomes the node's Xaml, and the Xaml setter passes that string on to
            // SetTextProxyXaml.
            if (SetAndRaisePropertyChanged(ref _textAlignment, value, "TextAlignment") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_textEditProxy != null && _textAlignment.HasValue)
                    {
                        _textEditProxy.SetTextAlignment(_textAlignment.Value, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.FontFamily, ToolTip = "Property_Font", StringTable = typeof(StringTable), Priority = 13, Width = 124.0)]
    public FontFamily FontFamily
    {
        get
        {
            return _fontFamily;
        }
        set
        {
            // Fonts are compared by Source name, so a new FontFamily instance with the same name,
            // or null replacing null, changes nothing and raises no notification.
            if (_fontFamily?.Source == value?.Source)
            {
                return;
            }
            if (SetAndRaisePropertyChanged(ref _fontFamily, value, "FontFamily") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_textEditProxy != null && _fontFamily != null)
                    {
                        _textEditProxy.SetFontFamily(_fontFamily, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Double, MinValue = 0.0033333333333333335, MaxValue = 1638.0, NumberFormatter = NumberFormatterEnum.FactorPercentage, Width = 124.0, ToolTip = "Property_FontSize", StringTable = typeof(StringTable), Priority = 12, NumberBoxPrecision = 5)]
    public double? FontSize
    {
        get
        {
            return _fontSize;
        }
        set
        {
            // Follows the same store-then-apply pattern as TextAlignment, skipping the proxy when
            // the size is null.
            if (SetAndRaisePropertyChanged(ref _fontSize, value, "FontSize") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_fontSize.HasValue)
                    {
                        _textEditProxy.SetFontSize(_fontSize.Value, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Color, ToolTip = "Property_Foreground", StringTable = typeof(StringTable), Icon = "fontcolor.svg!", Priority = 9)]
    public Brush Foreground
    {
        get
        {
            return _foreground;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _foreground, value, "Foreground") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_textEditProxy != null && _foreground != null)
                    {
                        _textEditProxy.SetForeground(_foreground, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Boolean, ToolTip = "Property_Italic", StringTable = typeof(StringTable), Icon = "fontstyle_italic.svg!", Priority = 7)]
    public bool? IsItalic
    {
        get
        {
            return _isItalic;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _isItalic, value, "IsItalic") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_textEditProxy != null && _isItalic.HasValue)
                    {
                        // true maps to Italic and false maps to Normal. The edit-mode flag is
                        // passed through to the proxy.
                        _textEditProxy.SetFontStyle(_isItalic.Value ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Boolean, ToolTip = "Property_Bold", StringTable = typeof(StringTable), Icon = "fontweight_bold.svg!", Priority = 8)]
    public bool? IsBold
    {
        get
        {
            return _isBold;
        }
        set
        {
            if (SetAndRaisePropertyChanged(ref _isBold, value, "IsBold") && !_internalPropertyUpdate)
            {
                _internalPropertyUpdate = true;
                try
                {
                    if (_textEditProxy != null && _isBold.HasValue)
                    {
                        // true maps to Bold and false maps to Normal.
                        _textEditProxy.SetFontWeight(_isBold.Value ? FontWeights.Bold : FontWeights.Normal, IsInEditMode);
                        Xaml = _textEditProxy.GetXaml(false);
                    }
                }
                finally
                {
                    _internalPropertyUpdate = false;
                }
            }
        }
    }

    public VerticalAlignment VerticalAlignment
    {
        get
        {
            return DocumentNode.VerticalAlignment;
        }
        set
        {
            if (DocumentNode.VerticalAlignment != value)
            {
                DocumentNode.VerticalAlignment = value;
                RaisePropertyChanged("VerticalAlignment");
            }
        }
    }

    /// <summary>
    /// Background, BorderBrush, BorderThickness and Padding live on the node. They reach the proxy
    /// only through the bindings set in OnInitialized, which depend on the PropertyChanged raised
    /// by these setters.
    /// </summary>
    public Brush Background
    {
        get
        {
            return DocumentNode.Background;
        }
        set
        {
            if (DocumentNode.Background != value)
            {
                DocumentNode.Background = value;
                RaisePropertyChanged("Background");
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Border, Header = "Property_BorderThickness", ToolTip = "Property_Border", MinValue = 0.0, MaxValue = 100.0, DefaultValue = 0.0, AutoToolTipFormat = "N", StringTable = typeof(StringTable), Icon = "strokecolor.svg!")]
    public Brush BorderBrush
    {
        get
        {
            return DocumentNode.BorderBrush;
        }
        set
        {
            if (DocumentNode.BorderBrush != value)
            {
                DocumentNode.BorderBrush = value;
                RaisePropertyChanged("BorderBrush");
            }
        }
    }

    public Thickness BorderThickness
    {
        get
        {
            return DocumentNode.BorderThickness;
        }
        set
        {
            if (DocumentNode.BorderThickness != value)
            {
                DocumentNode.BorderThickness = value;
                RaisePropertyChanged("BorderThickness");
            }
        }
    }

    [DynamicPropertyBarEditor(EditorType = DynamicPropertyBarEditorType.Size, Header = "Property_Padding", ToolTip = "Property_Background", MinValue = 0.0, MaxValue = 100.0, DefaultValue = 0.0, AutoToolTipFormat = "N", StringTable = typeof(StringTable), Icon = "fillcolor.svg!")]
    public Thickness Padding
    {
        get
        {
            return DocumentNode.Padding;
        }
        set
        {
            if (DocumentNode.Padding != value)
            {
                DocumentNode.Padding = value;
                RaisePropertyChanged("Padding");
            }
        }
    }

    private FlowDocument TextEditProxyDocument => TextEditProxy.Document;

    private TextRange TextEditProxySelection => TextEditProxy.Selection;

    /// <summary>
    /// Returns true for exactly the six names whose setters apply formatting to the proxy, and
    /// false for anything else, including null.
    /// </summary>
    public bool IsFormattingProperty(string propertyName)
    {
        if (!(propertyName == "FontFamily") && !(propertyName == "FontSize") && !(propertyName == "Foreground") && !(propertyName == "IsBold") && !(propertyName == "IsItalic"))
        {
            return propertyName == "TextAlignment";
        }
        return true;
    }

    /// <summary>
    /// Copies the proxy's text into the node. Because the flag is set during the assignment, the
    /// Xaml setter skips SetTextProxyXaml, so the string is not loaded back into the proxy. A
    /// nested call while the flag is set does nothing.
    /// </summary>
    internal void CaptureXaml()
    {
        if (!_internalXamlUpdate)
        {
            _internalXamlUpdate = true;
            try
            {
                Xaml = _textEditProxy.GetXaml(false);
            }
            finally
            {
                _internalXamlUpdate = false;
            }
        }
    }

    /// <summary>
    /// Loads the node's XAML into the proxy. This is skipped while a XAML transfer is already in
    /// progress, which covers calls coming from CaptureXaml.
    /// </summary>
    private void SetTextProxyXaml()
    {
        if (!_internalXamlUpdate)
        {
            _internalXamlUpdate = true;
            try
            {
                _textEditProxy.SetXaml(Xaml);
            }
            finally
            {
                _internalXamlUpdate = false;
            }
        }
    }

    /// <summary>
    /// Reads formatting from the proxy's selection into the bar properties, with the flag stopping
    /// the setters from applying it back. WPF's TextRange.GetPropertyValue returns
    /// DependencyProperty.UnsetValue when a value differs across the range, and the "as" casts turn
    /// that into null. For example, a selection spanning 12 pt and 16 pt text yields a FontSize of
    /// null.
    /// </summary>
    internal void CaptureFormatting()
    {
        if (!_internalPropertyUpdate)
        {
            _internalPropertyUpdate = true;
            try
            {
                TextSelection textEditProxySelection = TextEditProxy.Selection;
                FontFamily = textEditProxySelection.GetPropertyValue(TextElement.FontFamilyProperty) as FontFamily;
                FontSize = textEditProxySelection.GetPropertyValue(TextElement.FontSizeProperty) as double?;
                Foreground = textEditProxySelection.GetPropertyValue(TextElement.ForegroundProperty) as Brush;
                IsItalic = ConvertToBool(textEditProxySelection.GetPropertyValue(TextElement.FontStyleProperty) as FontStyle?);
                IsBold = ConvertToBool(textEditProxySelection.GetPropertyValue(TextElement.FontWeightProperty) as System.Windows.FontWeight?);
                TextAlignment = textEditProxySelection.GetPropertyValue(Block.TextAlignmentProperty) as TextAlignment?;
            }
            finally
            {
                _internalPropertyUpdate = false;
            }
        }
    }

    /// <summary>
    /// Does the same as CaptureFormatting, but reads from the whole stored document. It parses Xaml
    /// into a fresh FlowDocument, so it works without a live selection. Values that vary anywhere
    /// in the text come back as null.
    /// </summary>
    internal void ReadFormatting()
    {
        if (_internalPropertyUpdate)
        {
            return;
        }
        _internalPropertyUpdate = true;
        try
        {
            FlowDocument flowDocument = ConvertToFlowDocument(Xaml);
            TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            FontFamily = textRange.GetPropertyValue(TextElement.FontFamilyProperty) as FontFamily;
            FontSize = textRange.GetPropertyValue(TextElement.FontSizeProperty) as double?;
            Foreground = textRange.GetPropertyValue(TextElement.ForegroundProperty) as Brush;
            IsItalic = ConvertToBool(textRange.GetPropertyValue(TextElement.FontStyleProperty) as FontStyle?);
            IsBold = ConvertToBool(textRange.GetPropertyValue(TextElement.FontWeightProperty) as System.Windows.FontWeight?);
            TextAlignment = textRange.GetPropertyValue(Block.TextAlignmentProperty) as TextAlignment?;
        }
        finally
        {
            _internalPropertyUpdate = false;
        }
    }

    /// <summary>
    /// The string is encoded with Encoding.Default and loaded through TextRange.Load as
    /// DataFormats.Xaml, replacing the empty content of a new document.
    /// </summary>
    private FlowDocument ConvertToFlowDocument(string xaml)
    {
        FlowDocument flowDocument = new FlowDocument();
        TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
        using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(xaml)))
        {
            textRange.Load(stream, DataFormats.Xaml);
        }
        return flowDocument;
    }

    private string ConvertFlowDocumentToString(FlowDocument flowDocument, bool removeTransform = true)
    {
        return WpfHelper.SaveDocument(flowDocument, removeTransform);
    }

    /// <summary>
    /// Only Italic gives true, so Oblique text reads as not italic. No value gives null, which
    /// means mixed or unset.
    /// </summary>
    private bool? ConvertToBool(FontStyle? fontStyle)
    {
        if (!fontStyle.HasValue)
        {
            return null;
        }
        return fontStyle.Value == System.Windows.FontStyles.Italic;
    }

    private bool? ConvertToBool(System.Windows.FontWeight? fontWeight)
    {
        if (!fontWeight.HasValue)
        {
            return null;
        }
        // Any weight at or above Bold counts as bold. For example, SemiBold (600) gives false and
        // ExtraBold (800) gives true.
        return fontWeight.Value >= FontWeights.Bold;
    }

    /// <summary>
    /// Wires the proxy once the element is initialized. The proxy is instantiated and then bound to
    /// this element's edit mode and box properties.
    /// </summary>
    protected override void OnInitialized()
    {
        _textEditProxy.Instanciate();
        _textEditProxy.SetBinding(SimpleTextControl.IsInEditModeProperty, new System.Windows.Data.Binding("IsInEditMode")
        {
            Source = this
        });
        _textEditProxy.SetBinding(Control.BackgroundProperty, new System.Windows.Data.Binding("Background")
        {
            Source = this
        });
        _textEditProxy.SetBinding(Control.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush")
        {
            Source = this
        });
        _textEditProxy.SetBinding(Control.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness")
        {
            Source = this
        });
        _textEditProxy.SetBinding(Control.PaddingProperty, new System.Windows.Data.Binding("Padding")
        {
            Source = this
        });
        // Zoom comes from the nearest ScrollView ancestor (the artboard) rather than from this
        // element. It resolves only once the proxy sits in that visual tree.
        _textEditProxy.SetBinding(SimpleTextControl.ZoomFactorProperty, new System.Windows.Data.Binding("ZoomFactor")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollView), 1)
        });
        // The XAML is loaded before formatting is read, so the values reflect the stored text. In
        // edit mode they come from the selection, and otherwise they come from the whole document.
        SetTextProxyXaml();
        if (IsInEditMode)
        {
            CaptureFormatting();
        }
        else
        {
            ReadFormatting();
        }
        // Events are hooked last, so the initial load and formatting read run before
        // OnSelectionChanged is attached.
        _textEditProxy.SelectionChanged += OnSelectionChanged;
        _textEditProxy.TextChanged += OnTextChanged;
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each selection change refreshes the bar properties from the new selection.
    /// </summary>
    private void OnSelectionChanged(object sender, EventArgs e)
    {
        CaptureFormatting();
    }

    /// <summary>
    /// Lets the proxy apply the size change under the given action, then stores the resulting XAML
    /// on the node through the Xaml setter.
    /// </summary>
    public void ApplyFontSize(double d, PropertyValueAction action)
    {
        TextEditProxy.ApplyFontSize(d, action, IsInEditMode);
        Xaml = TextEditProxy.GetXaml(false);
    }

    /// <summary>
    /// Does the same as CaptureXaml, without loading the result back into the proxy.
    /// </summary>
    internal void UpdateXamlFromDrag()
    {
        CaptureXaml();
    }

    /// <summary>
    /// Writes the text being edited into the document node, so a render shows it.
    /// </summary>
    internal void Flush()
    {
        CaptureXaml();
    }

    /// <summary>
    /// Enters editing with the caret at the pointer position (in surface coordinates).
    /// </summary>
    internal void BeginEdit(Point pointerPosition)
    {
        SetCaretFromAbsolutePosition(pointerPosition);
    }

    /// <summary>
    /// Sets the height to what the text needs at the current width, border and padding.
    /// </summary>
    internal void AdjustSizeToText()
    {
        // This box is a throwaway used only to measure. It gets a fresh copy of the stored
        // document and the same border, padding and width as the element.
        var box = new RichTextBox
        {
            Document = ConvertToFlowDocument(Xaml),
            BorderThickness = BorderThickness,
            Padding = Padding,
            Width = Width
        };
        box.Measure(new Size(Width, double.PositiveInfinity));
        // Height is unbounded in the measure, so DesiredSize reports the full text height, which
        // is rounded up. For example, 57.3 becomes 58.
        Height = Math.Ceiling(box.DesiredSize.Height);
    }

    protected override void DisposeManagedResources()
    {
        // Setting the proxy to null runs its setter, which unhooks events and clears bindings
        // before the base disposal.
        TextEditProxy = null;
        base.DisposeManagedResources();
    }

    /// <summary>
    /// Maps a surface point into the element's own coordinates by inverting its effective render
    /// transform. For example, with a pure translation of (100, 50), the point (130, 70) becomes
    /// (30, 20). Matrix.Invert throws if the transform cannot be inverted, for example at zero
    /// scale.
    /// </summary>
    internal void SetCaretFromAbsolutePosition(Point p)
    {
        Matrix effectiveRenderTransform = GetEffectiveRenderTransform();
        effectiveRenderTransform.Invert();
        Point p2 = effectiveRenderTransform.Transform(p);
        TextEditProxy.SetCaret(p2);
    }
}
