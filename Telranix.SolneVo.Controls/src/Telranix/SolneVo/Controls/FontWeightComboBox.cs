/*
 * Provides an editable combo box of the distinct weights in a font family, sorted from light to
 * heavy, with the chosen weight exposed as Value. Setting Family replaces the items but does not
 * change Value. Value and SelectedItem are synced through OnValueChanged and OnSelectionChanged
 * under reEntrancyGuard. Typed text is matched against weight names when focus leaves, when Enter
 * is pressed, or when the drop-down closes with nothing selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FontWeightComboBox : ComboBox
    {
        /// <summary>
        /// Set while Value and SelectedItem are being synced, or while the items are swapped, so
        /// the change callbacks do not feed back into each other.
        /// </summary>
        private bool reEntrancyGuard;

        public static readonly DependencyProperty FamilyProperty;

        public static readonly DependencyProperty ValueProperty;

        public event RoutedPropertyChangedEventHandler<FontWeight> ValueChanged;

        /// <summary>
        /// A null family yields Normal alone. Faces that share a weight collapse to one entry:
        /// Regular, Italic and Bold faces give Normal and Bold, which FontWeightComparer sorts as
        /// Normal (400) then Bold (700).
        /// </summary>
        public static List<FontWeight> GetWeights(FontFamily family)
        {
            if (family == null)
                return new List<FontWeight>() { FontWeights.Normal };
            var weights = family.FamilyTypefaces.Select(t => t.Weight).Distinct().ToList();
            weights.Sort(new FontWeightComparer());
            return weights;
        }

        static FontWeightComboBox()
        {
            var segoe = new FontFamily("Segoe UI");
            GetWeights(segoe);

            // Family defaults to Segoe UI and Value to Normal, even if the family offers no Normal
            // face.
            FamilyProperty = DependencyProperty.Register("Family", typeof(FontFamily), typeof(FontWeightComboBox), new PropertyMetadata(segoe, FamilyPropertyChangedCallback));
            ValueProperty = DependencyProperty.Register("Value", typeof(FontWeight), typeof(FontWeightComboBox),
                new PropertyMetadata(FontWeights.Normal, new PropertyChangedCallback(ValuePropertyChangedCallback)));
        }

        public FontWeightComboBox()
        {
            // The Family callback does not fire for the default value, so the items are filled
            // here.
            ItemsSource = GetWeights(Family);
        }

        public FontFamily Family
        {
            get { return (FontFamily)GetValue(FamilyProperty); }
            set { SetValue(FamilyProperty, value); }
        }

        private static void FamilyPropertyChangedCallback(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ((FontWeightComboBox)a).OnFamilyChanged((FontFamily)b.OldValue, (FontFamily)b.NewValue);
        }

        protected virtual void OnFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
            // The guard stops OnSelectionChanged, raised while the items are swapped, from writing
            // a selected weight into Value.
            if (!reEntrancyGuard)
            {
                reEntrancyGuard = true;
                var newValue2 = GetWeights(newValue);
                this.ItemsSource = newValue2;
                reEntrancyGuard = false;
            }

        }

        public FontWeight Value
        {
            get { return (FontWeight)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuePropertyChangedCallback(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ((FontWeightComboBox)a).OnValueChanged((FontWeight)b.OldValue, (FontWeight)b.NewValue);
        }

        protected virtual void OnValueChanged(FontWeight oldValue, FontWeight newValue)
        {
            // The selection is synced before listeners are told of the change.
            UpdateComboBoxSelection();
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontWeight>(oldValue, newValue));
        }

         protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // While the drop-down is open, OnDropDownClosed does the matching instead.
            if (!IsDropDownOpen)
            {
                SearchFontWeight();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The search runs only if the combo box itself is not focused after Focus(); base
                // handling follows in every case.
                this.Focus();

                if (!IsFocused)
                {
                    SearchFontWeight();
                }
            }

            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            this.IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            // A selected weight becomes Value; otherwise the typed text is searched. In both cases
            // the Text binding is re-applied, so Text is refreshed from its source.
            if (this.SelectedItem is not null)
            {
                this.Value = (FontWeight)this.SelectedItem;
                var b1 = this.GetBindingExpression(TextProperty);
                if (b1 != null)
                    this.SetBinding(TextProperty, b1.ParentBinding);
            }
            else
            {
                SearchFontWeight();
                var b2 = this.GetBindingExpression(TextProperty);
                if (b2 != null)
                    this.SetBinding(TextProperty, b2.ParentBinding);
            }

            this.IsTextSearchEnabled = true;
            this.Focus();
        }

        #region Selected-Value
        void SearchFontWeight()
        {
            // Matching runs only when the items are the List<FontWeight> built by GetWeights.
            if (this.ItemsSource is List<FontWeight> list)
            {
                // Text is matched to the weight's ToString form; when nothing matches,
                // Value is left as it was.
                var weight = list.FirstOrDefault(a => a.ToString() == this.Text);
                // FirstOrDefault returns default(FontWeight) when nothing matches, so Exists
                // decides whether Value is assigned at all.
                if (list.Exists(a => a.ToString() == this.Text)) this.Value = weight;
            }

            // Re-applying the Text binding refreshes Text from its source; this is skipped while
            // the drop-down is open.
            if (!IsDropDownOpen)
            {
                var b1 = this.GetBindingExpression(TextProperty);
                if (b1 != null)
                    this.SetBinding(TextProperty, b1.ParentBinding);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // A null selection leaves Value alone. The guard makes the UpdateComboBoxSelection
            // that follows skip, so nothing is written back.
            if (this.SelectedItem != null && !reEntrancyGuard)
            {
                reEntrancyGuard = true;
                this.Value = (FontWeight)this.SelectedItem;
                reEntrancyGuard = false;
            }
        }

        void UpdateComboBoxSelection()
        {
            if (!reEntrancyGuard)
            {
                reEntrancyGuard = true;
                // Value is selected only when it appears in the current item list; otherwise the
                // selection is cleared. Example: Value Black with items Normal and Bold clears the
                // selection.
                if ((this.ItemsSource as List<FontWeight>)?.Contains(this.Value) == true) this.SelectedItem = this.Value;
                else this.SelectedItem = null;
                reEntrancyGuard = false;
            }
        }
        #endregion Selected-Value
    }
}
