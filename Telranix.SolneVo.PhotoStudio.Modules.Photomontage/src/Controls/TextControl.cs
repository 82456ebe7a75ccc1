/*
 * Hosts a RichTextBox inside a templated control and keeps three things in step: the flow
 * document, a serialized FormattedText string, and a set of Selection* dependency properties that
 * mirror and edit the formatting of the current range. Text comes in through FormattedText, which
 * is loaded as XAML or RTF into the document, and goes out through SaveText, which serializes the
 * document back into FormattedText. Formatting edits go through the Selection* change callbacks or
 * ApplyFontSize; they act on the selection in edit mode and on the whole document otherwise, then
 * save. Two guard flags stop each direction from echoing back into the other. Caret rendering is
 * adjusted through reflection on the selection's non-public caret members, deferred to the
 * dispatcher at ContextIdle.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls
{
    /// <summary>
    /// Other code reaches the document through RichTextBox, Selection, ContentEnd and
    /// GetPositionFromPoint. A RichTextElement data context is given a reference back to this
    /// control.
    /// </summary>
    public class TextControl : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Template part named PART_RTB, kept so its event handlers can be removed when the
        /// template is applied again.
        /// </summary>
        protected RichTextBox _rtb2 = null;
        /// <summary>
        /// The box that every member works on. It is a standalone RichTextBox from the constructor
        /// until OnApplyTemplate, then the template part itself, so the document built before
        /// templating carries over.
        /// </summary>
        protected RichTextBox _rtb;
        /// <summary>
        /// Set while code moves values between the document and the Selection* properties, so that
        /// property callbacks and selection refreshes triggered by that work return without acting
        /// again.
        /// </summary>
        protected bool _ignorePropertyChange;
        /// <summary>
        /// Set while the document is written to or loaded from FormattedText, so that saving does
        /// not reload the document and loading does not save it.
        /// </summary>
        protected bool _ignoreTextChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public TextControl()
            : base()
        {

            // Created early so that FormattedText, Selection and the formatting callbacks have a
            // document to work on before any template exists.
            _rtb = new RichTextBox();
            this.DataContextChanged += TextControl_DataContextChanged;



        }


        /// <summary>
        /// Keeps the two-way link with a RichTextElement data context. The element being replaced
        /// loses its TextControl reference and the new one gets this control; data contexts of
        /// other types are ignored on both sides.
        /// </summary>
        private void TextControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is RichTextElement oldRichTextElement)
            {
                oldRichTextElement.TextControl = null;
            }
            if (e.NewValue is RichTextElement newRichTextElement)
            {
                newRichTextElement.TextControl = this;
            }
        }

        /// <summary>
        /// Returns the standalone box before the template is applied and the template part
        /// afterwards.
        /// </summary>
        public RichTextBox RichTextBox
        {
            get { return _rtb; }
        }

        #region Dependency Property helpers

        /// <summary>
        /// Defaults to 3.0. OnUpdateAdorner reads it to shrink the non-italic caret horizontally by
        /// 1 / ScaleX, and any change queues that adjustment again.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(TextControl), new PropertyMetadata(3.0, OnScaleXPropertyChanged));

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(TextControl),
                    new PropertyMetadata(false, OnIsInEditModePropertyChanged));

        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.Register("FormattedText", typeof(string), typeof(TextControl),
                   new PropertyMetadata(null, OnFormattedTextPropertyChanged));

        /// <summary>
        /// In the Selection* properties a null means the range has mixed or unset values; most
        /// change callbacks skip null rather than apply it.
        /// </summary>
        public static readonly DependencyProperty SelectionLineStackingStrategyProperty = DependencyProperty.Register("SelectionLineStackingStrategy", typeof(LineStackingStrategy?), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionLineStackingStrategyPropertyChanged));

        public static readonly DependencyProperty SelectionLineHeightProperty = DependencyProperty.Register("SelectionLineHeight", typeof(double?), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionLineHeightPropertyChanged));

        public static readonly DependencyProperty SelectionFontFaceProperty = DependencyProperty.Register("SelectionFontFace", typeof(FontFace?), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionFontFacePropertyChanged));

        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionForegroundPropertyChanged));

        /// <summary>
        /// Defaults to 0.0 rather than null. A value set here is clamped into 0.75..1634 before it
        /// is applied to the text.
        /// </summary>
        public static readonly DependencyProperty SelectionFontSizeProperty = DependencyProperty.Register("SelectionFontSize", typeof(double?), typeof(TextControl),
            new PropertyMetadata(0.0, OnSelectionFontSizePropertyChanged));

        public static readonly DependencyProperty SelectionFontFamilyProperty = DependencyProperty.Register("SelectionFontFamily", typeof(FontFamily), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionFontFamilyPropertyChanged));

        public static readonly DependencyProperty SelectionTextAlignmentProperty = DependencyProperty.Register("SelectionTextAlignment", typeof(TextAlignment?), typeof(TextControl),
            new PropertyMetadata(TextAlignment.Left, OnSelectionTextAlignmentPropertyChanged));

        public static readonly DependencyProperty SelectionIsUnderlineProperty = DependencyProperty.Register("SelectionIsUnderline", typeof(bool?), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionIsUnderlinePropertyChanged));

        public static readonly DependencyProperty SelectionIsItalicProperty = DependencyProperty.Register("SelectionIsItalic", typeof(bool?), typeof(TextControl),
            new PropertyMetadata(null, OnSelectionIsItalicPropertyChanged));

        /// <summary>
        /// A plain bool, unlike underline and italic, so a range of mixed weights reads as false.
        /// </summary>
        public static readonly DependencyProperty SelectionIsBoldProperty = DependencyProperty.Register("SelectionIsBold", typeof(bool), typeof(TextControl),
                    new PropertyMetadata(false, OnSelectionIsBoldPropertyChanged));
        #endregion

        static TextControl()
        {
            // Makes the default style, and with it the template holding PART_RTB, be looked up
            // under the TextControl type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextControl), new FrameworkPropertyMetadata(typeof(TextControl)));
        }

        /// <summary>
        /// Changes every font size in the working range by one action. It saves the range as XAML,
        /// rewrites its FontSize attributes with AdjustFontSize and loads the result back over the
        /// same range. Example: in edit mode with a selection holding sizes 12 and 20, ScaleValue
        /// with d = 1.5 yields 18 and 30; out of edit mode the whole document changes. Calls made
        /// while the guard is set are ignored.
        /// </summary>
        public void ApplyFontSize(double d, PropertyValueAction action)
        {
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;
                TextRange tr = TextRange;
                if (tr != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        tr.Save(ms, DataFormats.Xaml);
                        // Encoding.Default is used both to read and to write these bytes, so the
                        // round trip decodes with the same code page it encoded with.
                        string xaml = Encoding.Default.GetString(ms.ToArray());
                        // These explicit bounds are the same as AdjustFontSize's defaults.
                        xaml = AdjustFontSize(xaml, d, action, 0.0033333333333333335, 1638.0);

                        using (MemoryStream adjustedStream = new MemoryStream())
                        {
                            byte[] xamlBytes = Encoding.Default.GetBytes(xaml);
                            adjustedStream.Write(xamlBytes, 0, xamlBytes.Length);
                            adjustedStream.Seek(0, SeekOrigin.Begin);
                            // Loading replaces the range's content. Selection change events raised
                            // by the load see the guard set and leave the Selection* properties
                            // alone.
                            tr.Load(adjustedStream, DataFormats.Xaml);
                        }
                    }
                }

                // Outside edit mode this serializes the changed document into FormattedText. In
                // edit mode FormattedText stays as it was until editing ends.
                SaveText();

                _ignorePropertyChange = false;

                // Queued after the guard is cleared, so the caret refresh runs later at
                // ContextIdle against the reloaded content.
                UpdateCaretAndHighlight();
            }
        }

        /// <summary>
        /// Loads a serialized string into the whole document, replacing its content; null empties
        /// the document instead. A string starting with "&lt;Section" is read as XAML and any other
        /// string as RTF.
        /// </summary>
        private void SetFormattedText(string s)
        {
          
            if (s == null)
            {
                _rtb.Document.Blocks.Clear();
                return;
            }
            TextPointer start = _rtb.Selection.Start;
            TextPointer end = _rtb.Selection.End;
            // The start is stored as an offset from the document start and the end as an offset
            // from the document end, which is zero or negative. This lets both be rebuilt in the
            // new content.
            int so = _rtb.Document.ContentStart.GetOffsetToPosition(start);
            int eo = _rtb.Document.ContentEnd.GetOffsetToPosition(end);

            TextRange t = new TextRange(_rtb.Document.ContentStart, _rtb.Document.ContentEnd);
            string old = t.Text;
            using (MemoryStream textStream = new MemoryStream())
            {
                byte[] markupBytes = System.Text.Encoding.Default.GetBytes(s);
                textStream.Write(markupBytes, 0, markupBytes.Length);
                textStream.Seek(0, SeekOrigin.Begin);
                t.Load(textStream, s.StartsWith(@"<Section") ? DataFormats.Xaml : DataFormats.Rtf);
                string value = t.Text;
                // The selection is restored only when the plain text is identical, because only
                // then do the stored offsets map onto the same characters. Otherwise the selection
                // stays as the load leaves it.
                if (old == value)
                {
                    var ss = _rtb.Document.ContentStart.GetPositionAtOffset(so);
                    var ee = _rtb.Document.ContentEnd.GetPositionAtOffset(eo);
                    _rtb.Selection.Select(ss, ee);
                }
            }
        }



        /// <summary>
        /// Rewrites every font size in a serialized fragment and returns the new string. Null,
        /// empty input and input with no size marker come back unchanged. A string starting with
        /// '{' is treated as RTF: each \fs control word is changed and integer results are kept at
        /// 1 or more. Any other string is treated as XAML: each FontSize="..." attribute is changed
        /// and the result is passed through Clamp with minFontSize and maxFontSize. Values that
        /// fail to parse are copied as they are.
        /// </summary>
        public static string AdjustFontSize(string rtf, double f, PropertyValueAction action = PropertyValueAction.ScaleValue,
            double minFontSize = 0.0033333333333333335, double maxFontSize = 1638.0)
        {
            if (rtf == null)
                return null;

            if (rtf == "")
                return "";

            var sb = new StringBuilder();

            if (rtf[0] == '{')
            {
                // RTF branch: everything up to and including the first \fs is copied before the
                // loop starts.
                int index = rtf.IndexOf(@"\fs");
                if (index == -1)
                    return rtf;
                index += 3;
                sb.Append(rtf, 0, index);
                while (index != -1)
                {
                    // The value runs over the digits that follow the tag. A value that does not
                    // parse as an integer is copied as it stands.
                    int index2 = index;
                    // A minus sign is accepted only as the first character of the value.
                    while (index2 < rtf.Length && (char.IsDigit(rtf[index2]) || (index2 == index && rtf[index2] == '-')))
                        index2++;
                    var fontSizeText = rtf.Substring(index, index2 - index);
                    int fontSize;
                    if (int.TryParse(fontSizeText, out fontSize))
                    {
                        // Example with \fs24: SetValue 30 gives 30, IncreaseByAbsoluteValue 4
                        // gives 28, IncreaseByPercentageValue 50 gives 36,
                        // DecreaseByPercentageValue 50 gives 16 and ScaleValue 0.5 gives 12. Any
                        // result below 1 is raised to 1 before rounding.
                        switch (action)
                        {
                            case PropertyValueAction.SetValue:
                                fontSize = (int)Math.Round(Math.Max(1, f));
                                break;
                            case PropertyValueAction.IncreaseByAbsoluteValue:
                                fontSize = (int)Math.Round(Math.Max(1, fontSize + f));
                                break;
                            case PropertyValueAction.DecreaseByAbsoluteValue:
                                fontSize = (int)Math.Round(Math.Max(1, fontSize - f));
                                break;
                            case PropertyValueAction.IncreaseByPercentageValue:
                                fontSize = (int)Math.Round(Math.Max(1, fontSize * (1 + f / 100.0)));
                                break;
                            case PropertyValueAction.DecreaseByPercentageValue:
                                fontSize = (int)Math.Round(Math.Max(1, fontSize / (1 + f / 100.0)));
                                break;
                            case PropertyValueAction.ScaleValue:
                                fontSize = (int)Math.Round(Math.Max(1, fontSize * f));
                                break;
                        }

                        sb.Append(fontSize);
                    }
                    else
                        sb.Append(fontSizeText);

                    // Searching starts right after the value, so the value just appended cannot
                    // be matched again.
                    index = rtf.IndexOf(@"\fs", index2);
                    // The text between this value and the next \fs, that tag included, is copied
                    // unchanged, so only the numbers differ from the input.
                    if (index == -1)
                        sb.Append(rtf, index2, rtf.Length - index2);
                    else
                    {
                        index += 3;
                        sb.Append(rtf, index2, index - index2);
                    }
                }
            }
            else
            {
                // XAML branch: sizes are parsed and written with the invariant culture, so the
                // decimal separator in the output is a period whatever the user's locale.
                int index = rtf.IndexOf(@"FontSize=""");
                if (index == -1)
                    return rtf;
                index += 10;
                sb.Append(rtf, 0, index);
                while (index != -1)
                {
                    // The value ends at the next double quote after the opening one.
                    int index2 = rtf.IndexOf(@"""", index);
                    var fontSizeText = rtf.Substring(index, index2 - index);
                    double fontSize;
                    if (double.TryParse(fontSizeText, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
                    {
                        // Example with FontSize="12": IncreaseByPercentageValue 50 gives 18, and
                        // DecreaseByPercentageValue 50 turns 18 back into 12, because the decrease
                        // divides by the same factor the increase multiplies by. SetValue ignores
                        // the old size.
                        switch (action)
                        {
                            case PropertyValueAction.SetValue:
                                fontSize = f.Clamp(minFontSize, maxFontSize);
                                break;
                            case PropertyValueAction.IncreaseByAbsoluteValue:
                                fontSize = (fontSize + f).Clamp(minFontSize, maxFontSize);
                                break;
                            case PropertyValueAction.DecreaseByAbsoluteValue:
                                fontSize = (fontSize - f).Clamp(minFontSize, maxFontSize);
                                break;
                            case PropertyValueAction.IncreaseByPercentageValue:
                                fontSize = (fontSize * (1 + f / 100.0)).Clamp(minFontSize, maxFontSize);
                                break;
                            case PropertyValueAction.DecreaseByPercentageValue:
                                fontSize = (fontSize / (1 + f / 100.0)).Clamp(minFontSize, maxFontSize);
                                break;
                            case PropertyValueAction.ScaleValue:
                                fontSize = (fontSize * f).Clamp(minFontSize, maxFontSize);
                                break;
                        }

                        sb.Append(fontSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                        sb.Append(fontSizeText);

                    // Searching resumes after the closing quote. The quote and the text up to the
                    // next attribute value are copied unchanged.
                    index = rtf.IndexOf(@"FontSize=""", index2 + 1);
                    if (index == -1)
                        sb.Append(rtf, index2, rtf.Length - index2);
                    else
                    {
                        index += 10;
                        sb.Append(rtf, index2, index - index2);
                    }
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Moves the document held so far into the PART_RTB box from the template and makes that
        /// box the working one. Handlers from an earlier template are removed first, so a
        /// re-applied template does not leave them attached to the old part. The document's page
        /// padding is bound to this control's Padding.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_rtb2 != null)
            {
                _rtb2.SizeChanged -= RTB_SizeChanged;
                _rtb2.SelectionChanged -= RTB_SelectionChanged;
                _rtb2.GotKeyboardFocus -= RTB_GotKeyboardFocus;
                _rtb2.LostKeyboardFocus -= RTB_LostKeyboardFocus;
                _rtb2.LostFocus -= RTB_LostFocus;
                _rtb2.GotFocus -= RTB_GotFocus;
                _rtb2.PreviewMouseWheel -= RTB_PreviewMouseWheel;
                _rtb2.LayoutUpdated -= _rtb_LayoutUpdated;
                _rtb2.TextChanged -= _rtb_TextChanged;
            }

            _rtb2 = GetTemplateChild("PART_RTB") as RichTextBox;

            var doc = _rtb.Document;
            // Detach first: a FlowDocument can belong to only one RichTextBox at a time, so the
            // previous box gets a fresh document before the old one is given to the part.
            _rtb.Document = new FlowDocument();
            doc.SetBinding(FlowDocumentPagePadding.PagePaddingProperty, new Binding("Padding") { Source = this });
            _rtb2.Document = doc;

            _rtb = _rtb2;

            // Refreshes the Selection* properties from the moved document before the handlers
            // below are attached.
            UpdateSelectionDependencyProperties();

            if (_rtb2 != null)
            {
                _rtb2.UseLayoutRounding = false;
                _rtb2.SnapsToDevicePixels = false;
                _rtb2.SelectionChanged += RTB_SelectionChanged;
                _rtb2.SizeChanged += RTB_SizeChanged;
                _rtb2.GotKeyboardFocus += RTB_GotKeyboardFocus;
                _rtb2.LostKeyboardFocus += RTB_LostKeyboardFocus;
                _rtb2.LostFocus += RTB_LostFocus;
                _rtb2.GotFocus += RTB_GotFocus;
                _rtb2.PreviewMouseWheel += RTB_PreviewMouseWheel;
                _rtb2.LayoutUpdated += _rtb_LayoutUpdated;
                _rtb2.TextChanged += _rtb_TextChanged;
            }
        }

        private void _rtb_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Swallows the wheel so the RichTextBox does not act on it. A fresh MouseWheel event is
        /// raised from this control instead, so ancestors receive it with this control as the
        /// source.
        /// </summary>
        private void RTB_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            var wheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            wheelEvent.RoutedEvent = UIElement.MouseWheelEvent;
            this.RaiseEvent(wheelEvent);
        }

        private void RTB_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateCaretAndHighlight();
        }

        private void RTB_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateCaretAndHighlight();
        }

        /// <summary>
        /// Runs on every layout pass of the box, and each run queues another deferred caret
        /// adjustment.
        /// </summary>
        private void _rtb_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateAdorner();
        }

        /// <summary>
        /// Deferred at ContextIdle so the caret is adjusted after the higher-priority layout and
        /// rendering work has run.
        /// </summary>
        public void UpdateAdorner()
        {
            Dispatcher.BeginInvoke(new Action(OnUpdateAdorner), DispatcherPriority.ContextIdle);
        }

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        private static void OnScaleXPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnScaleXChanged((double)args.OldValue, (double)args.NewValue);
        }

        /// <summary>
        /// A new scale changes the caret width set in OnUpdateAdorner, so the adjustment is queued
        /// again.
        /// </summary>
        protected virtual void OnScaleXChanged(double oldValue, double newValue)
        {
            UpdateAdorner();
        }

        private void RTB_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateCaretAndHighlight();
        }

        private void RTB_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateCaretAndHighlight();
        }

        private void RTB_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCaretAndHighlight();
        }

        /// <summary>
        /// Asks the current selection to redraw its caret and highlight. It invokes the selection's
        /// non-public explicit ITextSelection.UpdateCaretAndHighlight through reflection, deferred
        /// to ContextIdle. The selection is captured now, and any exception from the lookup or the
        /// call is written to the console and dropped.
        /// </summary>
        private void QueueCaretAndHighlightUpdate()
        {
            var sel = Selection;
            if (sel != null)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        var method = sel.GetType().GetMethod("System.Windows.Documents.ITextSelection.UpdateCaretAndHighlight", BindingFlags.Instance | BindingFlags.NonPublic);
                        method.Invoke(sel, null);
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                }), DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// The common entry point used after focus, size and formatting changes; it defers the
        /// refresh rather than running it at once.
        /// </summary>
        private void UpdateCaretAndHighlight()
        {
            QueueCaretAndHighlightUpdate();
        }

        /// <summary>
        /// Each selection move re-reads the selection's formatting into the Selection* properties,
        /// unless the guard is set.
        /// </summary>
        private void RTB_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateSelectionDependencyProperties();
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private static void OnIsInEditModePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnIsInEditModeChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        /// <summary>
        /// Serializes the document into FormattedText and returns that property. In edit mode
        /// nothing is written unless saveInEditMode is true, so typing does not feed FormattedText
        /// until editing ends, and the return value is the last saved string. The text guard stops
        /// the FormattedText change from loading the serialized string back into the document.
        /// </summary>
        internal string SaveText(bool saveInEditMode = false)
        {
            if (!_ignoreTextChanged)
            {
                _ignoreTextChanged = true;

                if (!IsInEditMode || saveInEditMode)
                {
                    FormattedText = WpfHelper.SaveDocument(_rtb.Document, true);
                }

                _ignoreTextChanged = false;
            }

            return FormattedText;
        }

        /// <summary>
        /// Saves and restores the guard instead of clearing it, so a mode change that happens
        /// inside another guarded operation leaves that operation's guard in place. Entering edit
        /// mode moves focus into the box, waiting for the box to become focusable if needed.
        /// Leaving edit mode saves the document and collapses the selection to the document start.
        /// </summary>
        protected virtual void OnIsInEditModeChanged(bool oldValue, bool newValue)
        {
            var ignoreChanged = _ignorePropertyChange;
            _ignorePropertyChange = true;

            if (newValue)
            {
                if (_rtb.Focusable)
                    _rtb.Focus();
                else
                    _rtb.FocusableChanged += _rtb_FocusableChanged; // Focus when Focusable gets enabled is some time in the future
            }
            else
            {
                // Forced save: the edits made during edit mode reach FormattedText here.
                SaveText(true);
                // Edit mode is off by now, so TextRange covers the whole document and the refresh
                // below reports the formatting of all the text.
                Selection.Select(_rtb.Document.ContentStart, _rtb.Document.ContentStart);
            }

            _ignorePropertyChange = ignoreChanged;

            UpdateSelectionDependencyProperties();
        }

        /// <summary>
        /// Unsubscribes itself on the first change, so focus is taken at most once per wait, and
        /// only when Focusable became true.
        /// </summary>
        private void _rtb_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _rtb.FocusableChanged -= _rtb_FocusableChanged;

            if ((bool)e.NewValue)
                _rtb.Focus();
        }

        public string FormattedText
        {
            get { return (string)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        private static void OnFormattedTextPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnFormattedTextChanged((string)args.OldValue, (string)args.NewValue);
        }

        /// <summary>
        /// Loads a new FormattedText into the document, except while SaveText is writing it, when
        /// the document is already the source of the value.
        /// </summary>
        protected virtual void OnFormattedTextChanged(string oldValue, string newValue)
        {
            if (!_ignoreTextChanged)
            {
                _ignoreTextChanged = true;

                this.SetFormattedText(newValue);

                _ignoreTextChanged = false;
            }
        }

        /// <summary>
        /// Removes itself so it runs once, then loads the current FormattedText into the document
        /// under the text guard.
        /// </summary>
        private void TextControl_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= TextControl_Loaded;

            if (!_ignoreTextChanged)
            {
                _ignoreTextChanged = true;

                SetFormattedText(FormattedText);

                _ignoreTextChanged = false;
            }
        }

        /// <summary>
        /// The range every formatting operation works on. It is the live selection in edit mode and
        /// otherwise a new range over the whole document; it is null only when there is no box.
        /// </summary>
        TextRange TextRange
        {
            get
            {
                if (_rtb != null)
                    return IsInEditMode ? _rtb.Selection : new TextRange(_rtb.Document.ContentStart, _rtb.Document.ContentEnd);

                return null;
            }
        }

        /// <summary>
        /// The selection of the current working box, which changes at OnApplyTemplate.
        /// </summary>
        public TextSelection Selection
        {
            get { return _rtb.Selection; }
        }

        public TextPointer ContentEnd
        {
            get { return _rtb.Document.ContentEnd; }
        }

        /// <summary>
        /// Whitespace-only text counts as empty. In edit mode only the selection is checked, so a
        /// collapsed selection reports empty whatever the document holds.
        /// </summary>
        public bool IsEmpty()
        {
            var tr = this.TextRange;
            if (tr == null) return true;
            return string.IsNullOrWhiteSpace(tr.Text);
        }

        /// <summary>
        /// With snapToPoint false, GetPositionFromPoint returns null when the point is not over
        /// text, so this tests whether the point hits text in the box.
        /// </summary>
        public bool TextContains(Point point)
        {
            return this.GetPositionFromPoint(point, false) != null;
        }

        public TextPointer GetPositionFromPoint(Point point, bool snapToPoint)
        {
            return _rtb.GetPositionFromPoint(point, snapToPoint);
        }

        /// <summary>
        /// Reads the formatting of the working range into the Selection* properties.
        /// TextRange.GetPropertyValue returns DependencyProperty.UnsetValue for a range with mixed
        /// values, and the as casts turn that into null, the indeterminate state. The guard stays
        /// set throughout, so the change callbacks of the properties assigned here do not apply the
        /// values back to the text.
        /// </summary>
        private void UpdateSelectionDependencyProperties()
        {
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                TextRange tp = TextRange;

                SelectionFontSize = tp.GetPropertyValue(TextElement.FontSizeProperty) as double?;
                SelectionFontFamily = tp.GetPropertyValue(TextElement.FontFamilyProperty) as FontFamily;
                SelectionForeground = tp.GetPropertyValue(TextElement.ForegroundProperty) as Brush;

                var fontWeight = tp.GetPropertyValue(TextElement.FontWeightProperty) as FontWeight?;
                var fontStyle = tp.GetPropertyValue(TextElement.FontStyleProperty) as FontStyle?;
                var fontStretch = tp.GetPropertyValue(TextElement.FontStretchProperty) as FontStretch?;

                var td = tp.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
                // Underline is detected by serializing the decoration collection and searching the
                // markup for "Underline". A range without a collection reads as null.
                SelectionIsUnderline = td != null ? (bool?)XamlWriter.Save(td).Contains("Underline") : null;
                SelectionIsItalic = fontStyle != null ? fontStyle.Value != FontStyles.Normal : (bool?)null;
                // Any weight heavier than Normal counts as bold; a missing or mixed weight gives
                // false.
                SelectionIsBold = fontWeight != null && FontWeight.Compare(fontWeight.Value, FontWeights.Normal) > 0;

                SelectionTextAlignment = tp.GetPropertyValue(Block.TextAlignmentProperty) as TextAlignment?;
                SelectionLineHeight = tp.GetPropertyValue(Block.LineHeightProperty) as double?;

                _ignorePropertyChange = false;
            }
        }

        public LineStackingStrategy? SelectionLineStackingStrategy
        {
            get { return (LineStackingStrategy?)GetValue(SelectionLineStackingStrategyProperty); }
            set { SetValue(SelectionLineStackingStrategyProperty, value); }
        }

        private static void OnSelectionLineStackingStrategyPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionLineStackingStrategyChanged((LineStackingStrategy?)args.OldValue, (LineStackingStrategy?)args.NewValue);
        }

        /// <summary>
        /// Follows the same pattern as the other Selection* callbacks: skip while the guard is set
        /// or when the value is null, apply the value to the working range, save, then clear the
        /// guard and refresh the caret. UpdateSelectionDependencyProperties does not read this
        /// value back, so the property keeps the last value set.
        /// </summary>
        protected virtual void OnSelectionLineStackingStrategyChanged(LineStackingStrategy? oldValue, LineStackingStrategy? newValue)
        {
            if (!_ignorePropertyChange && newValue != null)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(Block.LineStackingStrategyProperty, newValue.Value);

                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        public double? SelectionLineHeight
        {
            get { return (double?)GetValue(SelectionLineHeightProperty); }
            set { SetValue(SelectionLineHeightProperty, value); }
        }

        private static void OnSelectionLineHeightPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionLineHeightChanged((double?)args.OldValue, (double?)args.NewValue);
        }

        protected virtual void OnSelectionLineHeightChanged(double? oldValue, double? newValue)
        {
            if (!_ignorePropertyChange && newValue != null)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(Block.LineHeightProperty, newValue.Value);

                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }


        /// <summary>
        /// Returns a FontFace only when both stretch and weight are known; otherwise it returns
        /// null.
        /// </summary>
        public FontFace? GetTypeface(FontStretch? stretch, FontWeight? weight)
        {
            return stretch != null && weight != null ? new FontFace(stretch.Value, weight.Value) : (FontFace?)null;
        }

        /// <summary>
        /// True only for a TextDecorationCollection holding at least one decoration; null and
        /// values of other types give false.
        /// </summary>
        internal static bool IsTextDecorationCollectionNonEmpty(object value)
        {
            return value is TextDecorationCollection && ((TextDecorationCollection)value).Count > 0;
        }

        public FontFace? SelectionFontFace
        {
            get { return (FontFace?)GetValue(SelectionFontFaceProperty); }
            set { SetValue(SelectionFontFaceProperty, value); }
        }

        private static void OnSelectionFontFacePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionFontFaceChanged((FontFace?)args.OldValue, (FontFace?)args.NewValue);
        }

        /// <summary>
        /// Applies stretch, style and weight together as one change, and only when a range exists.
        /// UpdateSelectionDependencyProperties does not read the face back.
        /// </summary>
        protected virtual void OnSelectionFontFaceChanged(FontFace? oldValue, FontFace? newValue)
        {
            if (!_ignorePropertyChange && newValue != null)
            {
                var tr = TextRange;
                if (tr != null)
                {
                    _ignorePropertyChange = true;
                    tr.ApplyPropertyValue(TextElement.FontStretchProperty, newValue.Value.Stretch);
                    tr.ApplyPropertyValue(TextElement.FontStyleProperty, newValue.Value.Style);
                    tr.ApplyPropertyValue(TextElement.FontWeightProperty, newValue.Value.Weight);
                    SaveText();
                    _ignorePropertyChange = false;
                }
            }
        }

        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }

        private static void OnSelectionForegroundPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionForegroundChanged((Brush)args.OldValue, (Brush)args.NewValue);
        }

        /// <summary>
        /// Unlike the other callbacks, this one does not skip a null brush; it passes the null to
        /// ApplyPropertyValue.
        /// </summary>
        protected virtual void OnSelectionForegroundChanged(Brush oldValue, Brush newValue)
        {
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(TextElement.ForegroundProperty, newValue);
                SaveText();

                _ignorePropertyChange = false;
            }
        }

        public double? SelectionFontSize
        {
            get { return (double?)GetValue(SelectionFontSizeProperty); }
            set { SetValue(SelectionFontSizeProperty, value); }
        }

        private static void OnSelectionFontSizePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionFontSizeChanged((double?)args.OldValue, (double?)args.NewValue);
        }

        /// <summary>
        /// The size is clamped into 0.75..1634 before it is applied, so 2000 becomes 1634 and 0.5
        /// becomes 0.75. The property itself keeps the unclamped value.
        /// </summary>
        protected virtual void OnSelectionFontSizeChanged(double? oldValue, double? newValue)
        {
            if (newValue != null && !_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(TextElement.FontSizeProperty, Math.Max(0.75, Math.Min(newValue.Value, 1634.0)));

                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        public FontFamily SelectionFontFamily
        {
            get { return (FontFamily)GetValue(SelectionFontFamilyProperty); }
            set { SetValue(SelectionFontFamilyProperty, value); }
        }

        private static void OnSelectionFontFamilyPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionFontFamilyChanged((FontFamily)args.OldValue, (FontFamily)args.NewValue);
        }

        /// <summary>
        /// Skips null and guarded changes. Otherwise it applies the family to the working range,
        /// saves and refreshes the caret.
        /// </summary>
        protected virtual void OnSelectionFontFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
            if (newValue != null && !_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(TextElement.FontFamilyProperty, newValue);

                var fw = tr.GetPropertyValue(TextElement.FontWeightProperty);
                var fs = tr.GetPropertyValue(TextElement.FontStyleProperty);
                var fstr = tr.GetPropertyValue(TextElement.FontStretchProperty);

                SaveText();

                _ignorePropertyChange = false;

                UpdateCaretAndHighlight();
            }
        }

        public TextAlignment? SelectionTextAlignment
        {
            get { return (TextAlignment?)GetValue(SelectionTextAlignmentProperty); }
            set { SetValue(SelectionTextAlignmentProperty, value); }
        }

        private static void OnSelectionTextAlignmentPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionTextAlignmentChanged((TextAlignment?)args.OldValue, (TextAlignment?)args.NewValue);
        }

        /// <summary>
        /// Alignment is a block property, so it applies to every paragraph the range touches.
        /// </summary>
        protected virtual void OnSelectionTextAlignmentChanged(TextAlignment? oldValue, TextAlignment? newValue)
        {
            if (newValue != null && !_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(Block.TextAlignmentProperty, newValue.Value);
                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        public bool? SelectionIsUnderline
        {
            get { return (bool?)GetValue(SelectionIsUnderlineProperty); }
            set { SetValue(SelectionIsUnderlineProperty, value); }
        }

        private static void OnSelectionIsUnderlinePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionIsUnderlineChanged((bool?)args.OldValue, (bool?)args.NewValue);
        }

        /// <summary>
        /// True applies the underline decoration. False applies
        /// BoolToTextDecorationUnderlineConverter.EmptyDecorations in place of the range's current
        /// decorations.
        /// </summary>
        protected virtual void OnSelectionIsUnderlineChanged(bool? oldValue, bool? newValue)
        {
            if (!_ignorePropertyChange && newValue != null)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(Inline.TextDecorationsProperty, newValue.Value ? TextDecorations.Underline : BoolToTextDecorationUnderlineConverter.EmptyDecorations);
                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        public bool? SelectionIsItalic
        {
            get { return (bool?)GetValue(SelectionIsItalicProperty); }
            set { SetValue(SelectionIsItalicProperty, value); }
        }

        private static void OnSelectionIsItalicPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionIsItalicChanged((bool?)args.OldValue, (bool?)args.NewValue);
        }

        /// <summary>
        /// Reading treats any style other than Normal, Oblique included, as italic; writing false
        /// applies Normal.
        /// </summary>
        protected virtual void OnSelectionIsItalicChanged(bool? oldValue, bool? newValue)
        {
            if (!_ignorePropertyChange && newValue != null)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(TextElement.FontStyleProperty, newValue.Value ? FontStyles.Italic : FontStyles.Normal);
                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        public bool SelectionIsBold
        {
            get { return (bool)GetValue(SelectionIsBoldProperty); }
            set { SetValue(SelectionIsBoldProperty, value); }
        }

        private static void OnSelectionIsBoldPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ((TextControl)element).OnSelectionIsBoldChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        /// <summary>
        /// Bold has no indeterminate state, so false always applies Normal weight.
        /// </summary>
        protected virtual void OnSelectionIsBoldChanged(bool oldValue, bool newValue)
        {
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                var tr = TextRange;
                tr?.ApplyPropertyValue(TextElement.FontWeightProperty, newValue ? FontWeights.Bold : FontWeights.Normal);
                SaveText();

                _ignorePropertyChange = false;
                UpdateCaretAndHighlight();
            }
        }

        /// <summary>
        /// Refreshes the caret through the selection's non-public UpdateCaretAndHighlight. It then
        /// reaches the caret element through the non-public CaretElement property and _caretElement
        /// field, and scales that element horizontally. A non-italic caret is scaled by 1 / ScaleX,
        /// for example 1/3 at the default ScaleX of 3.0; an italic caret gets a fixed 0.685. The
        /// vertical scale stays 1, and the method returns early when there is no caret element or
        /// caret.
        /// </summary>
        void OnUpdateAdorner()
        {
            var sel = this.Selection;

            var updateMethod = sel.GetType().GetMethod("System.Windows.Documents.ITextSelection.UpdateCaretAndHighlight", BindingFlags.NonPublic | BindingFlags.Instance);
            updateMethod.Invoke(sel, null);

            var caretElementProp = sel.GetType().GetProperty("CaretElement", BindingFlags.NonPublic | BindingFlags.Instance);
            var caretElement = caretElementProp.GetValue(sel, null);

            if (caretElement == null)
                return;

            var CaretElementFInfo = caretElement.GetType().GetField("_caretElement", BindingFlags.NonPublic | BindingFlags.Instance);
            var caret = CaretElementFInfo.GetValue(caretElement) as UIElement;

            if (caret == null)
                return;

            var italicFInfo = caretElement.GetType().GetField("_italic", BindingFlags.NonPublic | BindingFlags.Instance);
            var italic = (bool)italicFInfo.GetValue(caretElement);

            double hr = 1;
            if (!italic)
                hr = 1 / ScaleX;
            else
                hr = 0.685;

            double vr = 1;

            caret.RenderTransform = new ScaleTransform(hr, vr);
        }
    }
}
