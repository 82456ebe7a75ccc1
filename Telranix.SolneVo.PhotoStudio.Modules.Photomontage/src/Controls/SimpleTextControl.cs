/*
 * Wraps one RichTextBox that Instanciate creates once and adds as this control's only visual
 * child; Instanciate must run before members that read the box, such as Document, SetXaml or the
 * formatting setters. IsInEditMode drives the box's read-only and focus state through its change
 * callback. Instanciate copies the current value of IsInEditMode, so it can be set before or after
 * the box exists. Markup goes in and out as XAML through TextRange Load and Save. The box's text
 * and selection events are raised again with this control as sender.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    /// <summary>
    /// The rich text box a text element is edited in. It holds the element's markup; formatting
    /// setters work on the selection in edit mode and on the whole text otherwise. The box is
    /// read-only outside edit mode.
    /// </summary>
    public class SimpleTextControl : Control, ITextEditProxy
    {
        /// <summary>
        /// The callback passes the new value on, but OnIsInEditModeChanged does nothing before the
        /// box exists; Instanciate then reads the property instead.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(SimpleTextControl),
            new PropertyMetadata(false, (d, e) => ((SimpleTextControl)d).OnIsInEditModeChanged((bool)e.NewValue)));

        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(double), typeof(SimpleTextControl),
            new PropertyMetadata(1.0));

        /// <summary>
        /// The element this box edits, handed back as TextSource.
        /// </summary>
        private readonly RichTextElement _element;
        /// <summary>
        /// Null until Instanciate runs.
        /// </summary>
        private RichTextBox _rtb;

        public SimpleTextControl(RichTextElement element)
        {
            _element = element;
        }

        public event EventHandler TextChanged;

        public event EventHandler SelectionChanged;

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        public FlowDocument Document => _rtb.Document;

        public TextSelection Selection => _rtb.Selection;

        public SceneElement TextSource => _element;

        public TextBoxBase EditingElement => _rtb;

        /// <summary>
        /// The design-time selection is not kept for this box; text commands use Selection.
        /// </summary>
        public DesignTimeTextSelection TextSelection => null;

        /// <summary>
        /// Creates the rich text box, shows it as this control's only child and passes on the
        /// control's background, border and padding.
        /// </summary>
        public void Instanciate()
        {
            // Repeated calls do nothing, so the box is never added twice as a visual child.
            if (_rtb != null)
                return;
            // The start state copies IsInEditMode because changes made before this point were not
            // applied to any box.
            _rtb = new RichTextBox
            {
                IsReadOnly = !IsInEditMode,
                AcceptsTab = true,
                Focusable = IsInEditMode
            };
            // This control is the binding source, so later changes to its background, border or
            // padding also reach the box.
            _rtb.SetBinding(BackgroundProperty, new Binding("Background") { Source = this });
            _rtb.SetBinding(BorderBrushProperty, new Binding("BorderBrush") { Source = this });
            _rtb.SetBinding(BorderThicknessProperty, new Binding("BorderThickness") { Source = this });
            _rtb.SetBinding(PaddingProperty, new Binding("Padding") { Source = this });
            // Listeners get this control as sender, not the inner box.
            _rtb.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            _rtb.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            // Together with VisualChildrenCount and GetVisualChild, this puts the box into the
            // visual tree; the layout overrides below then pass measure and arrange on to it.
            AddVisualChild(_rtb);
        }

        protected override int VisualChildrenCount => _rtb == null ? 0 : 1;

        /// <summary>
        /// The index is not checked because there is at most one child.
        /// </summary>
        protected override Visual GetVisualChild(int index) => _rtb;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_rtb == null)
                return new Size();
            // The control asks for the box's desired size, so it grows with its text.
            _rtb.Measure(constraint);
            return _rtb.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The box fills all the space the control is given.
            _rtb?.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void OnIsInEditModeChanged(bool isInEditMode)
        {
            if (_rtb == null)
                return;
            _rtb.IsReadOnly = !isInEditMode;
            _rtb.Focusable = isInEditMode;
            // Focus is taken only when entering edit mode; leaving it just makes the box
            // read-only.
            if (isInEditMode)
                _rtb.Focus();
        }

        public string GetXaml(bool removeTransform)
        {
            return WpfHelper.SaveDocument(_rtb.Document, removeTransform);
        }

        /// <summary>
        /// Replaces the whole text with the markup; null or empty markup leaves it as it is.
        /// </summary>
        public void SetXaml(string xaml)
        {
            if (string.IsNullOrEmpty(xaml))
                return;
            // The range spans the whole document, so the loaded markup replaces all the text
            // rather than inserting at the caret.
            var range = new TextRange(_rtb.Document.ContentStart, _rtb.Document.ContentEnd);
            // The bytes use Encoding.Default, as WpfHelper.SaveDocument does, so markup from
            // GetXaml decodes the same way here.
            using (var stream = new MemoryStream(Encoding.Default.GetBytes(xaml)))
            {
                range.Load(stream, DataFormats.Xaml);
            }
        }

        private TextRange GetRange(bool inEditMode)
        {
            // In edit mode only the user's selection changes; otherwise, for example,
            // SetFontSize(20, false) resizes every run from ContentStart to ContentEnd.
            return inEditMode ? _rtb.Selection : new TextRange(_rtb.Document.ContentStart, _rtb.Document.ContentEnd);
        }

        public void SetTextAlignment(TextAlignment textAlignment, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(Block.TextAlignmentProperty, textAlignment);

        public void SetFontFamily(FontFamily fontFamily, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily);

        public void SetFontSize(double fontSize, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);

        public void SetForeground(Brush foreground, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(TextElement.ForegroundProperty, foreground);

        public void SetFontStyle(FontStyle fontStyle, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);

        public void SetFontWeight(FontWeight fontWeight, bool inEditMode) => GetRange(inEditMode).ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);

        /// <summary>
        /// Scales, sets or shifts every font size in the range, within the same bounds as
        /// TextControl.ApplyFontSize.
        /// </summary>
        public void ApplyFontSize(double d, PropertyValueAction action, bool inEditMode)
        {
            TextRange range = GetRange(inEditMode);
            string xaml;
            using (var stream = new MemoryStream())
            {
                // The range is saved to XAML text, its font sizes are rewritten as text, and the
                // result is loaded back over the same range. This lets runs with different sizes
                // each be scaled or shifted on their own.
                range.Save(stream, DataFormats.Xaml);
                xaml = Encoding.Default.GetString(stream.ToArray());
            }
            xaml = TextControl.AdjustFontSize(xaml, d, action, 0.0033333333333333335, 1638.0);
            // The same encoding is used as for saving, so the rewritten markup reads back
            // unchanged apart from the sizes.
            using (var stream = new MemoryStream(Encoding.Default.GetBytes(xaml)))
            {
                range.Load(stream, DataFormats.Xaml);
            }
        }

        /// <summary>
        /// Puts the caret at the text position nearest to the point (in this control's
        /// coordinates).
        /// </summary>
        public void SetCaret(Point point)
        {
            // With snapToText true, a point beside the text still gives its nearest position. If
            // no position is found, the caret stays where it was, but the box still takes focus.
            TextPointer position = _rtb.GetPositionFromPoint(point, true);
            if (position != null)
                _rtb.Selection.Select(position, position);
            _rtb.Focus();
        }

        /// <summary>
        /// True when the text holds only whitespace.
        /// </summary>
        public bool IsEmpty()
        {
            // A document with only empty paragraphs yields just line breaks as text, which also
            // counts as empty.
            return string.IsNullOrWhiteSpace(new TextRange(_rtb.Document.ContentStart, _rtb.Document.ContentEnd).Text);
        }

        public TextPointer GetPositionFromPoint(Point point, bool snapToPoint)
        {
            // With snapToPoint false, a point that is not over text gives null.
            return _rtb.GetPositionFromPoint(point, snapToPoint);
        }
    }
}
