/*
 * Builds one list of installed font typefaces per process and shows it in a combo box whose Value
 * property tracks the chosen Font. PreloadFonts fills a static collection that every instance uses
 * as ItemsSource, so reordering it after a selection affects all instances. Hovering an item
 * previews it through Value; closing the list, pressing Enter or losing focus commits the selected
 * item or a font whose name matches the typed text. Value and SelectedItem update each other, and
 * _delayUpdate stops that loop from re-entering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.Controls
{
    public class StretchedFontComboBox : ComboBox
    {
        /// <summary>
        /// Typed as object so a Separator can sit between recently chosen fonts and the rest; stays
        /// null until PreloadFonts runs.
        /// </summary>
        private static ObservableCollection<object> _fontFamilies;

        private static Font _defaultFont;
        /// <summary>
        /// Segoe UI if found, else Arial, else null; setting it after the static constructor does
        /// not change Value's default, which was captured when ValueProperty was registered.
        /// </summary>
        public static Font DefaultFont
        {
            get { return _defaultFont; }
            set { _defaultFont = value; }
        }

        public static void PreloadFonts()
        {
            // Scans only once; later calls keep the existing list, including any reordering done
            // by selections.
            if (_fontFamilies == null)
            {
                var fonts = new List<Font>();
                Font segoeFont = null, arial = null;

                foreach (var family in Fonts.SystemFontFamilies)
                {
                    // ignore fonts we cannot handle
                    if (LoadFailed(family))
                        continue;
                    
                    var typefaces = family.FamilyTypefaces
                        // ignore Bold typefaces because DirectWrite font rasterizer seems to have issues
                        // with scaling them to 3 or less pt (see https://connect.microsoft.com/VisualStudio/feedback/details/367371/using-bold-font-under-7-pt-cause-exceptions-in-pixelshader)
                        .Where(t => t.Weight != FontWeights.Bold)

                        // Distinct makes sure we get a font with specific weight and stretch only once
                        // (see http://support.microsoft.com/kb/229508 for how it got duplicates)
                        .Distinct(new FamilyTypefaceComparer());

                    foreach (var typeface in typefaces)
                    {
                        // Font has custom default comparer so we can sort with default comparer
                        var font = new Font(family, typeface.Weight, typeface.Stretch);
                        fonts.Add(font);
                        if (font.Name == "Arial") arial = font;
                        else if (font.Name == "Segoe UI") segoeFont = font;
                    }
                }

                fonts.Sort();
                DefaultFont = segoeFont ?? arial;
                _fontFamilies = new ObservableCollection<object>(fonts);
            }
        }

        /// <summary>
        /// Set while Value and SelectedItem are being synchronized so the change handlers this
        /// triggers return without writing back.
        /// </summary>
        private bool _delayUpdate;

        static StretchedFontComboBox()
        {
            // Must run before the registration below because DefaultFont is read as
            // ValueProperty's default value.
            PreloadFonts();

            ValueProperty = DependencyProperty.Register("Value",
                typeof(Font),
                typeof(StretchedFontComboBox),
                new PropertyMetadata(DefaultFont, ValuePropertyChangedCallback));
        }

        /// <summary>
        /// Returns true for families to drop: the one named ExtraGlyphlets, one whose first
        /// typeface has no loadable glyph typeface or is a symbol font, or one that throws. The
        /// loop returns on its first pass, so only the first typeface is checked; a family with no
        /// typefaces is kept.
        /// </summary>
        private static bool LoadFailed(FontFamily family)
        {
            if (family.Source == "ExtraGlyphlets") return true; // Segoe UI Symbol crashes pixel shader while rendering

            try
            {
                foreach (var typeface in family.GetTypefaces())
                {
                    GlyphTypeface glyph;
                    if (!typeface.TryGetGlyphTypeface(out glyph))
                        return true; // cannot load font, remove it
                    return glyph.Symbol;
                }
            }
            catch (Exception)
            {
                return true; // cannot load font, remove it
            }

            return false;
        }

        public System.Collections.ObjectModel.ObservableCollection<object> FontFamilies
        {
            get { return _fontFamilies; }
        }

        public StretchedFontComboBox()
        {
            ItemsSource = _fontFamilies;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (!IsDropDownOpen)
            {
                UpdateText();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Focus();
                // When focus did not end up on the box itself, the typed text is matched and
                // applied here.
                if (!IsFocused)
                {
                    UpdateText();
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);
            // Setting Value below calls RefreshSelectedItem, which does nothing while the flag is
            // set, so hovering only previews. Moving off all items (newValue null) falls back to
            // the selected item, or clears Value if nothing is selected.
            if (_delayUpdate) return;
            _delayUpdate = true;
            if (newValue != null)
            {
                Value = (Font)newValue;
            }
            else if (SelectedItem != null)
            {
                Value = (Font)SelectedItem;
            }
            else
                Value = null;
            _delayUpdate = false;
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // Closing commits the selection, replacing any hovered preview held in Value.
            if (SelectedItem != null)
            {
                Value = (Font)SelectedItem;
                // Refresh text from SelectedItem
                var expression = GetBindingExpression(TextProperty);
                if (expression != null)
                {
                    // Re-applying the same binding makes Text reload from its source.
                    SetBinding(TextProperty, expression.ParentBinding);
                }
            }
            else
            {
                UpdateText();
                // Refresh text from SelectedItem
                var expression = GetBindingExpression(TextProperty);
                if (expression != null)
                {
                    SetBinding(TextProperty, expression.ParentBinding);
                }
            }
            IsTextSearchEnabled = true;
            Focus();
        }

        private void UpdateText()
        {
            // Exact, case-sensitive name match that skips the Separator: with Text "Arial" the
            // Arial font becomes Value, while "arial" leaves Value unchanged.
            var item = _fontFamilies
                .Where(i => i is Font && ((Font)i).Name == Text)
                .FirstOrDefault();

            if (item != null)
            {
                Value = (Font)item;
            }
            if (!IsDropDownOpen)
            {
                // Refresh text from SelectedItem
                var expression = GetBindingExpression(TextProperty);
                if (expression != null)
                {
                    SetBinding(TextProperty, expression.ParentBinding);
                }
            }
        }

        public event RoutedPropertyChangedEventHandler<Font> ValueChanged;

        public static readonly DependencyProperty ValueProperty;
        public Font Value
        {
            get { return (Font)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StretchedFontComboBox)d).OnValueChanged((Font)e.OldValue, (Font)e.NewValue);
        }

        protected virtual void OnValueChanged(Font oldValue, Font newValue)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new RoutedPropertyChangedEventArgs<Font>(oldValue, newValue));
            }
            RefreshSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null && !_delayUpdate)
            {
                // Held across the list edits below so selection changes they cause do not re-run
                // this block.
                _delayUpdate = true;
                Value = (Font)SelectedItem;
                // With [A, B, C], selecting C inserts the separator, giving [Sep, A, B, C], then
                // moves C to the front, giving [C, Sep, A, B]; selecting A next gives [A, C, Sep,
                // B], so recent picks collect above the separator, newest first.
                if (!_fontFamilies.Any(f => f is Separator))
                {
                    _fontFamilies.Insert(0, new Separator());
                }
                _fontFamilies.Move(_fontFamilies.IndexOf(Value), 0);
                _delayUpdate = false;
            }
        }

        private void RefreshSelectedItem()
        {
            if (!_delayUpdate)
            {
                _delayUpdate = true;
                // Matches by Name rather than reference, so a Font from outside the list selects
                // the first list entry with the same name; no match clears the selection.
                SelectedItem = Value == null ? null : _fontFamilies.OfType<Font>().FirstOrDefault(a => a.Name == Value.Name);
                _delayUpdate = false;
            }
        }
    }
}
