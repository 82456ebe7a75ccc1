using System;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A combo box that reports which item the mouse is over while the drop-down is open, so
    /// subclasses can preview it.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
            nameof(PlaceholderText), typeof(string), typeof(ComboBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PreferredPlacementProperty = DependencyProperty.Register(
            nameof(PreferredPlacement), typeof(FlyoutPlacementMode), typeof(ComboBox), new PropertyMetadata(FlyoutPlacementMode.Auto));

        private object _hoverItem;

        /// <summary>
        /// Text shown while nothing is selected.
        /// </summary>
        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// Where the drop-down prefers to open.
        /// </summary>
        public FlyoutPlacementMode PreferredPlacement
        {
            get => (FlyoutPlacementMode)GetValue(PreferredPlacementProperty);
            set => SetValue(PreferredPlacementProperty, value);
        }

        /// <summary>
        /// The item under the mouse in the open drop-down, or null.
        /// </summary>
        protected object HoverItem
        {
            get => _hoverItem;
            private set
            {
                if (!Equals(_hoverItem, value))
                {
                    object oldValue = _hoverItem;
                    _hoverItem = value;
                    OnHoverItemChanged(oldValue, value);
                }
            }
        }

        protected virtual void OnHoverItemChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Called by the items when the mouse enters or leaves them.
        /// </summary>
        internal void OnClosingFocusIfNotInComboBox(ComboBoxItem item, bool isMouseOver)
        {
            if (!IsDropDownOpen)
            {
                return;
            }
            object data = ItemContainerGenerator.ItemFromContainer(item);
            if (data == DependencyProperty.UnsetValue)
            {
                data = item;
            }
            if (isMouseOver)
            {
                HoverItem = data;
            }
            else if (Equals(HoverItem, data))
            {
                HoverItem = null;
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            HoverItem = null;
            base.OnDropDownClosed(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ComboBoxItem;
        }
    }
}
