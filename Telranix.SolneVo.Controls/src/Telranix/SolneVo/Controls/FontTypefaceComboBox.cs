/*
 * Provides an editable combo box that lists the typefaces of a font family and exposes the chosen
 * one as Value. Setting Family rebuilds the list and picks the face whose style, weight and
 * stretch match the current Value, falling back to the normal face. Value and SelectedItem are
 * kept in step through OnValueChanged and OnSelectionChanged, and reEntrancyGuard stops each from
 * re-triggering the other. Hovering an item previews it in Value without moving the selection.
 * Typed text is matched against the display names from FamilyTypefaceConverter when focus leaves,
 * when Enter is pressed, or when the drop-down closes with nothing selected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FontTypefaceComboBox : ComboBox
    {
        /// <summary>
        /// Set while Value or SelectedItem is being updated from the other, so the change callback
        /// that follows does not write back. It is also set during hover, so the previewed Value
        /// does not move the selection.
        /// </summary>
        private bool reEntrancyGuard;
        /// <summary>
        /// Static list shared by all instances. It first holds the faces of
        /// FontComboBox.DefaultFontFamily and is then replaced on each UpdateValueAndList call. It
        /// backs ItemsSource, the text search and the Contains check.
        /// </summary>
        private static List<FamilyTypeface> allTypefaces;
        /// <summary>
        /// Used only to build the display names that typed text is compared with.
        /// </summary>
        private FamilyTypefaceConverter converter;

        public static readonly DependencyProperty FamilyProperty;

        public static readonly DependencyProperty ValueProperty;

        static FontTypefaceComboBox()
        {
            // The default Value is the first face in the default family with normal style, weight
            // and stretch, or null if the family has none.
            FamilyTypeface defaultValue = null;
            allTypefaces = FontComboBox.DefaultFontFamily.FamilyTypefaces.ToList();
            foreach (var typeface in allTypefaces)
            {
                if (typeface.Style == FontStyles.Normal && typeface.Weight == FontWeights.Normal && typeface.Stretch == FontStretches.Normal)
                {
                    defaultValue = typeface;
                    break;
                }
            }

            ValueProperty = DependencyProperty.Register("Value", typeof(FamilyTypeface), typeof(FontTypefaceComboBox),
                new PropertyMetadata(defaultValue, new PropertyChangedCallback(ValuePropertyChangedCallback)));
            FamilyProperty = DependencyProperty.Register("Family", typeof(FontFamily), typeof(FontTypefaceComboBox), new PropertyMetadata(FontComboBox.DefaultFontFamily, FamilyPropertyChangedCallback));
        }

        public FontTypefaceComboBox()
        {
            converter = new FamilyTypefaceConverter();
            // The Family callback runs only when the value changes, not for its default, so the
            // list is filled here at construction.
            UpdateValueAndList();
        }

        /// <summary>
        /// Carries the current face's style, weight and stretch across a family change. Example:
        /// with Value Bold Italic, a family that has Bold Italic selects that face; a family
        /// without it selects its normal face; a family with neither leaves Value null.
        /// </summary>
        void UpdateValueAndList()
        {
            // Value is null when no normal face exists or hovering clears Value; the normal
            // style, weight and stretch are used then.
            var style = this.Value?.Style ?? FontStyles.Normal;
            var weight = this.Value?.Weight ?? FontWeights.Normal;
            var stretch = this.Value?.Stretch ?? FontStretches.Normal;

            FamilyTypeface familyTypefaceToSelect = null;
            allTypefaces = this.Family.FamilyTypefaces.ToList();
            foreach (var item in allTypefaces)
            {
                if (item.Style == style && item.Weight == weight && item.Stretch == stretch)
                {
                    familyTypefaceToSelect = item;
                    break;
                }
            }

            if (familyTypefaceToSelect is null)
            {
                foreach (var typeface in allTypefaces)
                {
                    if (typeface.Style == FontStyles.Normal && typeface.Weight == FontWeights.Normal && typeface.Stretch == FontStretches.Normal)
                    {
                        familyTypefaceToSelect = typeface;
                        break;
                    }
                }
            }
            // Value is reassigned here and the selection is brought in line with it.
            this.ItemsSource = allTypefaces;
            this.Value = familyTypefaceToSelect;
            UpdateComboBoxSelection();
        }

        public FontFamily Family
        {
            get { return (FontFamily)GetValue(FamilyProperty); }
            set { SetValue(FamilyProperty, value); }
        }

        private static void FamilyPropertyChangedCallback(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ((FontTypefaceComboBox)a).OnFamilyChanged((FontFamily)b.OldValue, (FontFamily)b.NewValue);
        }

        protected virtual void OnFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
            UpdateValueAndList();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // While the drop-down is open, OnDropDownClosed does the matching instead.
            if (!IsDropDownOpen)
            {
                SearchFamilyTypeface();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The search runs only if the combo box itself is not focused after Focus(); the
                // base key handling runs in every case.
                this.Focus();

                if (!IsFocused)
                {
                    SearchFamilyTypeface();
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);

            // Hovering an item sets Value to that item as a preview. When the hover leaves the
            // items, Value goes back to the selected item, or to null if nothing is selected. The
            // guard makes UpdateComboBoxSelection skip, so the selection stays where it was.
            if (!reEntrancyGuard)
            {
                reEntrancyGuard = true;

                if (newValue is not null)
                {
                    this.Value = (FamilyTypeface)newValue;
                }
                else if (this.SelectedItem is not null)
                {
                    this.Value = (FamilyTypeface)this.SelectedItem;
                }
                else
                {
                    this.Value = null;
                }

                reEntrancyGuard = false;
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Text search stays off while the list is open and is turned back on when it closes.
            this.IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            // A selected item becomes Value; otherwise the typed text is searched. In both cases
            // the existing Text binding is re-applied, so Text is refreshed from its source.
            if (this.SelectedItem is not null)
            {
                this.Value = (FamilyTypeface)this.SelectedItem;
                var b1 = this.GetBindingExpression(TextProperty);
                if (b1 != null)
                    this.SetBinding(TextProperty, b1.ParentBinding);
            }
            else
            {
                SearchFamilyTypeface();
                var b2 = this.GetBindingExpression(TextProperty);
                if (b2 != null)
                    this.SetBinding(TextProperty, b2.ParentBinding);
            }

            this.IsTextSearchEnabled = true;
            this.Focus();
        }

        #region Value
        private void SearchFamilyTypeface()
        {
            // Each face is converted to its display name and compared exactly with Text. The first
            // match becomes Value, and no match leaves Value unchanged. A face without an en-US
            // name converts to itself rather than a string, so it never matches a non-null Text.
            var familyTypeface = allTypefaces.Where(a => (converter.Convert(a, typeof(string), null, CultureInfo.CurrentUICulture) as string) == this.Text).FirstOrDefault();
            if (familyTypeface != null)
                this.Value = familyTypeface;

            // Re-applying the Text binding refreshes Text from its source; this is skipped while
            // the drop-down is open.
            if (!IsDropDownOpen)
            {
                var b1 = this.GetBindingExpression(TextProperty);
                if (b1 != null)
                    this.SetBinding(TextProperty, b1.ParentBinding);
            }
        }

        public event RoutedPropertyChangedEventHandler<FamilyTypeface> ValueChanged;

        public FamilyTypeface Value
        {
            get { return (FamilyTypeface)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChangedCallback(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ((FontTypefaceComboBox)a).OnValueChanged((FamilyTypeface)b.OldValue, (FamilyTypeface)b.NewValue);
        }

        protected virtual void OnValueChanged(FamilyTypeface oldValue, FamilyTypeface newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FamilyTypeface>(oldValue, newValue));
            // When Value is set from OnSelectionChanged or from hover, the guard is already set,
            // so this sync is skipped and nothing is written back.
            UpdateComboBoxSelection();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // A null selection leaves Value as it is. The guard turns the UpdateComboBoxSelection
            // that follows into a no-op.
            if (this.SelectedItem != null && !reEntrancyGuard)
            {
                reEntrancyGuard = true;
                this.Value = (FamilyTypeface)this.SelectedItem;
                reEntrancyGuard = false;
            }
        }

        void UpdateComboBoxSelection()
        {
            if (!reEntrancyGuard)
            {
                reEntrancyGuard = true;
                // A null Value, or one not in the current list, clears the selection instead of
                // leaving an item from the previous family selected.
                if (Value is not null && allTypefaces.Contains(Value)) this.SelectedItem = Value;
                else this.SelectedItem = null;
                reEntrancyGuard = false;
            }
        }

        #endregion Value
    }
}
