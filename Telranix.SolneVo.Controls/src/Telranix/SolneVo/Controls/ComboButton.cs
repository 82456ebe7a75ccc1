using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A button that shows one of its items; clicking an item selects it.
    /// </summary>
    public class ComboButton : ItemsControl
    {
        /// <summary>
        /// This is a read-only registration. Only this class can write it, through the key, and
        /// SelectItem and DeselectItem are the only writers.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedItemPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(SelectedItem), typeof(ComboButtonItem), typeof(ComboButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty = SelectedItemPropertyKey.DependencyProperty;

        static ComboButton()
        {
            // Without this override the control would take the ItemsControl style rather than a
            // ComboButton template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboButton), new FrameworkPropertyMetadata(typeof(ComboButton)));
        }

        public ComboButtonItem SelectedItem
        {
            get => (ComboButtonItem)GetValue(SelectedItemProperty);
            private set => SetValue(SelectedItemPropertyKey, value);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ComboButtonItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComboButtonItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is ComboButtonItem container)
            {
                // Removing first keeps a re-prepared container from holding the handler twice.
                // Removing a handler that is not attached does nothing.
                container.MouseLeftButtonUp -= OnItemMouseLeftButtonUp;
                container.MouseLeftButtonUp += OnItemMouseLeftButtonUp;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is ComboButtonItem container)
            {
                container.MouseLeftButtonUp -= OnItemMouseLeftButtonUp;
                // Selection holds the container, not the data item. When the container is cleared,
                // the selection is dropped so SelectedItem never points at a container that has
                // left the list.
                if (container == SelectedItem)
                {
                    DeselectItem();
                }
            }
            base.ClearContainerForItemOverride(element, item);
        }

        private void OnItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached only in PrepareContainerForItemOverride and only to
            // ComboButtonItem containers, so this cast holds.
            SelectItem((ComboButtonItem)sender);
        }

        /// <summary>
        /// Overrides must call the base or set nothing, because SelectedItem has no other writer.
        /// Selecting the already selected item makes no property change.
        /// </summary>
        protected virtual void SelectItem(ComboButtonItem item)
        {
            SelectedItem = item;
        }

        protected virtual void DeselectItem()
        {
            SelectedItem = null;
        }
    }
}
