/*
 * Lists the system's font families in a combo box and keeps the FontFamily Value property in step
 * with the selected item. PreloadFonts builds the list once, sorted by source name, and every
 * instance uses that static collection as its ItemsSource, so reordering it affects all instances.
 * Choosing an item moves its family above a single separator at the top. Hovering previews a
 * family through Value. Typed text is matched to a family source name on Enter, on focus loss or
 * when the drop-down closes. The m_locked flag stops Value and SelectedItem updates from feeding
 * back into each other.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FontComboBox : ComboBox
    {
        public class FontFamilyComparer : IComparer<FontFamily>
        {
            public int Compare(FontFamily x, FontFamily y)
            {
                return x.Source.CompareTo(y.Source);
            }
        }

        /// <summary>
        /// Set while this control itself writes Value or SelectedItem, so the change handlers that
        /// this triggers skip their own syncing step.
        /// </summary>
        private bool m_locked;

        /// <summary>
        /// Shared by every FontComboBox. After the first selection it holds one Separator besides
        /// the FontFamily items, so code reading it must check item types.
        /// </summary>
        private static ObservableCollection<object> m_fontFamilies;

        private static FontFamily s_defaultFonfamily;

        public static readonly DependencyProperty ValueProperty;

        public static FontFamily DefaultFontFamily
        {
            get
            {
                return s_defaultFonfamily;
            }
            set
            {
                s_defaultFonfamily = value;
            }
        }

        /// <summary>
        /// Warms the font's cache.
        /// </summary>
        public static void PreloadFonts()
        {
            // Only the first call builds the list, and the static constructor always makes that
            // call; any later call returns at once.
            if (m_fontFamilies == null)
            {
                List<FontFamily> families = new List<FontFamily>();
                FontFamily defaultFamily = null;
                FontFamily arial = null;
                foreach (FontFamily systemFontFamily in Fonts.SystemFontFamilies)
                {
                    // Only families for which IsAcceptable returns false are kept. The Arial and
                    // Calibri checks below still look at every system family.
                    if (!IsAcceptable(systemFontFamily))
                    {
                        families.Add(systemFontFamily);
                    }

                    if (arial == null && systemFontFamily.ToString() == "Arial")
                    {
                        arial = systemFontFamily;
                    }

                    if (defaultFamily == null && systemFontFamily.ToString() == "Calibri")
                    {
                        defaultFamily = systemFontFamily;
                    }
                }

                // Calibri is preferred as the default, then Arial; if neither is installed, the
                // default stays null.
                if (defaultFamily == null)
                {
                    defaultFamily = arial;
                }

                families.Sort(new FontFamilyComparer());
                DefaultFontFamily = defaultFamily;
                m_fontFamilies = new ObservableCollection<object>(families);
            }
        }

        /// <summary>
        /// Returns true for the family named ExtraGlyphlets, for an exception while reading
        /// typefaces, or when the first typeface has no glyph typeface. Otherwise the first
        /// typeface's Symbol flag decides, and a family with no typefaces gives false. Only the
        /// first typeface is ever examined, because every branch inside the loop returns.
        /// </summary>
        private static bool IsAcceptable(FontFamily family)
        {
            if (family.Source == "ExtraGlyphlets")
            {
                return true;
            }

            try
            {
                foreach (Typeface item in family.GetTypefaces())
                {
                    if (!item.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
                    {
                        return true;
                    }

                    return glyphTypeface.Symbol;
                }
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

        static FontComboBox()
        {
            // PreloadFonts must run first because it sets DefaultFontFamily, which is passed below
            // as the default value of ValueProperty.
            PreloadFonts();
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontComboBox), new FrameworkPropertyMetadata(typeof(FontComboBox)));
            ValueProperty = DependencyProperty.Register("Value", typeof(FontFamily), typeof(FontComboBox), new PropertyMetadata(DefaultFontFamily, OnValueChanged));
        }

        public ObservableCollection<object> FontFamilies => m_fontFamilies;

        public FontComboBox()
        {
            base.ItemsSource = m_fontFamilies;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (!base.IsDropDownOpen)
            {
                SelectMatchingText();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Focus is pulled to the control; if the combo box element itself does not end up
                // focused, the typed text is committed.
                Focus();
                if (!base.IsFocused)
                {
                    SelectMatchingText();
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);
            // Hovering previews an item by setting Value. While m_locked is set, UpdateSelection
            // does nothing, so SelectedItem is not changed. With no hovered item, Value falls back
            // to the selected family, or to null.
            if (!m_locked)
            {
                m_locked = true;
                if (newValue != null)
                {
                    Value = (FontFamily)newValue;
                }
                else if (base.SelectedItem != null)
                {
                    Value = (FontFamily)base.SelectedItem;
                }
                else
                {
                    Value = null;
                }

                m_locked = false;
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            base.IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // The selected family becomes Value again, which undoes any hover preview; with
            // nothing selected, the typed text is matched instead.
            if (base.SelectedItem != null)
            {
                Value = (FontFamily)base.SelectedItem;

                // Setting the same binding on Text again replaces the current binding expression
                // with a new one built from it.
                var textBindingExpression = GetBindingExpression(ComboBox.TextProperty);
                if (textBindingExpression != null)
                {
                    SetBinding(ComboBox.TextProperty, textBindingExpression.ParentBinding);
                }
            }
            else
            {
                this.SelectMatchingText();

                var textBindingExpression = GetBindingExpression(ComboBox.TextProperty);
                if (textBindingExpression != null)
                {
                    SetBinding(ComboBox.TextProperty, textBindingExpression.ParentBinding);
                }
            }

            base.IsTextSearchEnabled = true;
            Focus();
        }

        private void SelectMatchingText()
        {
            // Matching is an exact, case-sensitive comparison of Source with the box's Text, and
            // separators never match. When nothing matches, Value is left unchanged.
            var matchingItem = m_fontFamilies.Where(x => EqualsGlobalizedText(x)).FirstOrDefault();
            if (matchingItem != null)
            {
                Value = (FontFamily)matchingItem;
            }

            if (!IsDropDownOpen)
            {
                var textBindingExpression = GetBindingExpression(ComboBox.TextProperty);
                if (textBindingExpression != null)
                {
                    SetBinding(ComboBox.TextProperty, textBindingExpression.ParentBinding);
                }
            }
        }

        public event RoutedPropertyChangedEventHandler<FontFamily> ValueChanged;

        public FontFamily Value
        {
            get
            {
                return (FontFamily)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FontComboBox)d).OnValueChanged((FontFamily)e.OldValue, (FontFamily)e.NewValue);
        }

        protected virtual void OnValueChanged(FontFamily oldValue, FontFamily newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontFamily>(oldValue, newValue));
            UpdateSelection();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Only selections made outside this control act here; selections set by
            // UpdateSelection arrive with m_locked set and are ignored.
            if (base.SelectedItem != null && !m_locked)
            {
                m_locked = true;
                Value = (FontFamily)base.SelectedItem;
                // A separator is inserted once, and then the chosen family moves to index 0. For
                // example, [A, B, C] with C chosen becomes [Separator, A, B, C] and then [C,
                // Separator, A, B]. Choosing A next gives [A, C, Separator, B].
                if (!m_fontFamilies.Any((object f) => f is Separator))
                {
                    m_fontFamilies.Insert(0, new Separator());
                }

                m_fontFamilies.Move(m_fontFamilies.IndexOf(Value), 0);
                m_locked = false;
            }
        }

        private void UpdateSelection()
        {
            if (!m_locked)
            {
                m_locked = true;
                // A Value that is null or not among the listed families clears the selection.
                if (Value != null && m_fontFamilies.Contains(Value))
                {
                    base.SelectedItem = Value;
                }
                else
                {
                    base.SelectedItem = null;
                }

                m_locked = false;
            }
        }

        private bool EqualsGlobalizedText(object item)
        {
            return item is FontFamily && ((FontFamily)item).Source == base.Text;
        }
    }
}
