/*
 * Lists the stretch and weight combinations of a font family in a combo box and keeps a FontFace
 * Value dependency property in step with the selection, the hovered item and the typed text.
 * GetFaces builds the sorted, distinct list and picks a starting face, and TryDefaultFace maps a
 * requested face onto that list. Changing Family rebuilds ItemsSource and carries the current
 * Value over. Changing Value updates SelectedItem and raises ValueChanged. The _changed flag is
 * shared by the hover, selection and UpdateSelection paths so that writes made by one of them do
 * not run the others again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FontFaceComboBox : ComboBox
    {
        /// <summary>
        /// Returns the faces and, through firstFace, the face to select: the passed face when
        /// TryDefaultFace accepts it, and otherwise a fallback. A null family returns an empty list
        /// and leaves firstFace as it was.
        /// </summary>
        public static List<FontFace> GetFaces(FontFamily family, ref FontFace firstFace)
        {
            if (family == null)
            {
                return new List<FontFace>();
            }

            List<FontFace> items;

            // Oblique typefaces are dropped only when true italics exist. Style is not part of
            // FontFace, so Distinct merges typefaces that share stretch and weight in either
            // branch.
            if (family.FamilyTypefaces.Any(t => t.Style == FontStyles.Italic))
            {
                items = family.FamilyTypefaces.Where(f => f.Style != FontStyles.Oblique)
                    .Select(t => new FontFace(t.Stretch, t.Weight)).Distinct().ToList();
            }
            else
            {
                items = family.FamilyTypefaces.Select(t => new FontFace(t.Stretch, t.Weight)).Distinct().ToList();
            }

            items.Sort();

            firstFace.ToString();

            // The out argument replaces firstFace whether the lookup succeeds or fails.
            if (!TryDefaultFace(items, firstFace, out firstFace))
            {
                var testFace = default(FontFace);

                if (firstFace != testFace && items.Contains(testFace))
                {
                    firstFace = testFace;
                }
                else
                {
                    // The first face in FontFace's own sort order becomes the selection.
                    firstFace = items.First();
                }
            }

            return items;
        }

        public static readonly DependencyProperty FamilyProperty;

        /// <summary>
        /// Both properties are registered here because Value's default is computed from the faces
        /// of the default "Segoe UI" family. That family instance and that face are the defaults
        /// shared by every control.
        /// </summary>
        static FontFaceComboBox()
        {
            var family = new FontFamily("Segoe UI");
            var firstFace = default(FontFace);
            GetFaces(family, ref firstFace);

            FamilyProperty = DependencyProperty.Register(
                "Family", typeof(FontFamily), typeof(FontFaceComboBox), new PropertyMetadata(family,
                    (a, b) => ((FontFaceComboBox)a).OnFamilyChanged((FontFamily)b.OldValue, (FontFamily)b.NewValue)));

            ValueProperty = DependencyProperty.Register(
                "Value", typeof(FontFace), typeof(FontFaceComboBox),
                new PropertyMetadata(firstFace,
                    (a, b) => ((FontFaceComboBox)a).OnValueChanged((FontFace)b.OldValue, (FontFace)b.NewValue)));
        }

        public FontFace Value
        {
            get { return (FontFace)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Re-entrancy guard. While hover, selection or UpdateSelection write Value or
        /// SelectedItem, the OnSelectionChanged and UpdateSelection calls they trigger skip their
        /// own writes.
        /// </summary>
        private bool _changed;

        /// <summary>
        /// Family still holds its registered default here, so the list and the starting Value come
        /// from that family. Value is set before UpdateSelection so the selection matches it.
        /// </summary>
        public FontFaceComboBox()
        {
            var firstFace = default(FontFace);
            ItemsSource = GetFaces(Family, ref firstFace);
            Value = firstFace;
            UpdateSelection();
        }

        public FontFamily Family
        {
            get { return (FontFamily)GetValue(FamilyProperty); }
            set { SetValue(FamilyProperty, value); }
        }

        /// <summary>
        /// The current Value goes in as the requested face, so the new family keeps that face if it
        /// has it. If the new family lacks the face's weight, the first face with the same stretch
        /// is used. If it lacks the stretch, the first face with the same weight is used.
        /// </summary>
        protected virtual void OnFamilyChanged(FontFamily oldValue, FontFamily newValue)
        {
            var face = Value;
            ItemsSource = GetFaces(Family, ref face);
            Value = face;
            UpdateSelection();
        }

        public event RoutedPropertyChangedEventHandler<FontFace> ValueChanged;

        /// <summary>
        /// The selection is synced before ValueChanged handlers run, so they see a matching
        /// SelectedItem.
        /// </summary>
        protected virtual void OnValueChanged(FontFace oldValue, FontFace newValue)
        {
            UpdateSelection();
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<FontFace>(oldValue, newValue));
        }

        /// <summary>
        /// While the drop-down is open, OnDropDownClosed commits the text instead.
        /// </summary>
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (!IsDropDownOpen)
                TextChanged();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                Focus();

                if (!IsFocused)
                    TextChanged();
            }

            base.OnKeyDown(e);
        }

        protected override void OnHoverItemChanged(object oldValue, object newValue)
        {
            base.OnHoverItemChanged(oldValue, newValue);

            if (!_changed)
            {
                _changed = true;

                // WPF uses "{DisconnectedItem}" as the string of its placeholder for items no
                // longer in the tree. That placeholder is not a FontFace and is not cast.
                if (newValue != null && newValue.ToString() != "{DisconnectedItem}")
                {
                    Value = (FontFace)newValue;
                }
                else if (SelectedItem != null)
                {
                    Value = (FontFace)SelectedItem;
                }
                else
                {
                    Value = default(FontFace);
                }

                _changed = false;
            }
        }

        protected override void OnDropDownOpened(System.EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Text search is turned off while the list is open and turned back on when it closes.
            IsTextSearchEnabled = false;
        }

        protected override void OnDropDownClosed(System.EventArgs e)
        {
            base.OnDropDownClosed(e);

            if (SelectedItem != null)
            {
                Value = (FontFace)SelectedItem;

                // Re-applying the Text binding's own ParentBinding makes Text read its source
                // again after the commit.
                var bindingExpression = GetBindingExpression(TextProperty);

                if (bindingExpression != null)
                    SetBinding(TextProperty, bindingExpression.ParentBinding);
            }
            else
            {
                TextChanged();

                var bindingExpression = GetBindingExpression(TextProperty);

                if (bindingExpression != null)
                    SetBinding(TextProperty, bindingExpression.ParentBinding);
            }

            IsTextSearchEnabled = true;

            Focus();
        }

        /// <summary>
        /// Commits typed text by matching it against each item's ToString. If nothing matches,
        /// FirstOrDefault sets Value to the default FontFace. If ItemsSource is not a
        /// List&lt;FontFace&gt;, Value is not touched.
        /// </summary>
        private void TextChanged()
        {
            var items = ItemsSource as List<FontFace>;

            if (items != null)
            {
                var item = items.FirstOrDefault(a => a.ToString() == Text);
                Value = item;
            }

            if (!IsDropDownOpen)
            {
                var bindingExpression = GetBindingExpression(TextProperty);

                if (bindingExpression != null)
                    SetBinding(TextProperty, bindingExpression.ParentBinding);
            }
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // When UpdateSelection sets SelectedItem, _changed is already set, so the item is not
            // written back into Value.
            if (SelectedItem != null && !_changed)
            {
                _changed = true;
                Value = (FontFace)SelectedItem;
                _changed = false;
            }
        }

        /// <summary>
        /// Returns true with an exact match. It also returns true when the weight is missing from
        /// the list, using the first face with the same stretch, or when the stretch is missing,
        /// using the first face with the same weight. Either fallback can yield the default
        /// FontFace when nothing matches. If both the weight and the stretch exist but not
        /// together, it returns false. Example: faces (Normal, Regular) and (Condensed, Bold),
        /// request (Condensed, Regular) gives false.
        /// </summary>
        private static bool TryDefaultFace(List<FontFace> faces, FontFace face, out FontFace defaultFace)
        {
            if (faces == null)
            {
                defaultFace = default(FontFace);
                return false;
            }

            if (faces.Contains(face))
            {
                defaultFace = face;
                return true;
            }

            var weights = faces.Select(f => f.Weight).Distinct().ToList();
            var stretches = faces.Select(f => f.Stretch).Distinct().ToList();

            if (!weights.Contains(face.Weight))
            {
                defaultFace = faces.FirstOrDefault(f => f.Stretch == face.Stretch);
                return true;
            }

            if (!stretches.Contains(face.Stretch))
            {
                defaultFace = faces.FirstOrDefault(f => f.Weight == face.Weight);
                return true;
            }

            defaultFace = default(FontFace);
            return false;
        }

        private void UpdateSelection()
        {
            if (!_changed)
            {
                _changed = true;

                FontFace face;

                // When the lookup fails, the selection is cleared but Value keeps the face that
                // has no exact item.
                if (TryDefaultFace(ItemsSource as List<FontFace>, Value, out face))
                {
                    SelectedItem = face;
                }
                else
                {
                    SelectedItem = null;
                }

                _changed = false;
            }
        }
    }
}
