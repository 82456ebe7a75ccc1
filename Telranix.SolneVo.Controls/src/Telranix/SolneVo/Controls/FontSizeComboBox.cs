/*
 * An editable combo box for a nullable font size, shown through a one-way Text binding to Value. A
 * null Value displays as the converter's "mixed" string. Typed text is parsed on Enter, on focus
 * loss and when the drop-down closes, then clamped to Minimum..Maximum. Hovering and selecting
 * write Value directly. Each Value change passes through a nested coercion: the property callback
 * counts its depth in suppressCount, RefreshValue reapplies pendingValue or clamps the value, and
 * only the outermost call raises ValueChanged, against the value from before the first change.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    public class FontSizeComboBox : ComboBox
    {
        /// <summary>
        /// A single static list that every instance uses as ItemsSource and exposes through
        /// FontSizes, so editing it changes the presets of all instances.
        /// </summary>
        private static ObservableCollection<double> _fontSizes = new ObservableCollection<double>(new ObservableCollection<double>
        {
            4, 5, 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72
        });

        private bool _changed;
        /// <summary>
        /// Value from before the outermost change, used as the old value of ValueChanged.
        /// </summary>
        internal double? previousValue;
        /// <summary>
        /// Nesting depth of the Value property callback. Zero means no change is in progress.
        /// </summary>
        internal int suppressCount;
        /// <summary>
        /// Value most recently requested from outside a running change, which RefreshValue tries to
        /// restore.
        /// </summary>
        internal double? pendingValue;

        private FontSizeConverter fontSizeConverter;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(FontSizeComboBox), new PropertyMetadata(1.0d));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(FontSizeComboBox), new PropertyMetadata(150.0d));

        /// <summary>
        /// Default size 11, with the range defaulting to 1..150.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", (typeof(double?)), typeof(FontSizeComboBox), new PropertyMetadata(11.0d, OnValueChanged));

        public FontSizeComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;

            ItemsSource = _fontSizes;

            // The converter stays in a field, and the binding is re-applied after each commit so
            // Text again reflects Value.
            SetBinding(TextProperty,
                new Binding("Value") { Source = this, Mode = BindingMode.OneWay, Converter = fontSizeConverter = new FontSizeConverter() });
        }

        public ObservableCollection<double> FontSizes
        {
            get { return _fontSizes; }
        }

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

                if (newValue != null)
                {
                    Value = (double)newValue;
                }
                else if (SelectedItem != null)
                {
                    Value = (double)SelectedItem;
                }
                else
                {
                    Value = null;
                }

                _changed = false;
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            if (SelectedItem != null)
            {
                Value = (double)SelectedItem;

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

            Focus();
        }

        private void TextChanged()
        {
            double value;

            // Commas become dots so "10,5" parses as 10.5 under the invariant culture. Example:
            // "200" with Maximum 150 sets Value to 150. Text that cannot be parsed leaves Value
            // unchanged.
            if (double.TryParse(Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Value = Math.Max(Math.Min(value, Maximum), Minimum);
            }

            if (!IsDropDownOpen)
            {
                var bindingExpression = GetBindingExpression(TextProperty);

                if (bindingExpression != null)
                    SetBinding(TextProperty, bindingExpression.ParentBinding);
            }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged;

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set
            {
                // Writes made while a change callback is running do not replace the outside
                // request.
                if (suppressCount == 0)
                {
                    pendingValue = value;
                }

                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Trace with Value 12 set to 200 and Maximum 150: the outer call records pending 200 and
        /// previous 12. RefreshValue sees pending equal to the current value and clamps to 150. The
        /// nested callback records nothing, and RefreshValue finds 200 out of range. Back at depth
        /// zero, ValueChanged is raised with 12 and 150. If the clamped result equals the old
        /// value, no event is raised.
        /// </summary>
        private static void OnValueChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var comboBox = (FontSizeComboBox)a;

            if (comboBox.suppressCount == 0)
            {
                comboBox.pendingValue = (double?)b.NewValue;
                comboBox.previousValue = (double?)b.OldValue;
            }

            comboBox.suppressCount++;

            comboBox.RefreshValue();

            comboBox.suppressCount--;

            if (comboBox.suppressCount == 0)
            {
                var newValue = comboBox.Value;
                var oldValue = comboBox.previousValue;

                if (oldValue != newValue)
                {
                    comboBox.OnValueChanged(comboBox.previousValue, newValue);
                }
            }
        }

        private void RefreshValue()
        {
            var minimum = Minimum;
            var maximum = Maximum;
            var value = Value;

            // A null or in-range pending value that differs from the current value is reapplied.
            // Otherwise the current value is clamped.
            if (pendingValue != value)
            {
                if (!pendingValue.HasValue || (pendingValue >= minimum && pendingValue <= maximum))
                {
                    SetValue(ValueProperty, pendingValue);
                    return;
                }
            }

            // Comparisons with a null Value are false, so a null size passes through unclamped.
            if (value < minimum)
            {
                SetValue(ValueProperty, minimum);
            }

            if (value > maximum)
            {
                SetValue(ValueProperty, maximum);
            }
        }

        protected virtual void OnValueChanged(double? oldValue, double? newValue)
        {
            // Handlers run before SelectedItem is synced to the new size.
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double?>(oldValue, newValue));
            UpdateSelection();
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (SelectedItem != null && !_changed)
            {
                _changed = true;
                Value = (double)SelectedItem;
                _changed = false;
            }
        }

        /// <summary>
        /// Only an exact preset match is selected. For example, 13 clears the selection while Text
        /// still shows "13" through the binding.
        /// </summary>
        private void UpdateSelection()
        {
            if (!_changed)
            {
                _changed = true;

                if (Value.HasValue && _fontSizes.Contains(Value.Value))
                {
                    SelectedItem = Value.Value;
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
