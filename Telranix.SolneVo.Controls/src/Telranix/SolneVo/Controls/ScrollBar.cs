/*
 * Tracks thumb dragging in a read-only IsDragging property and raises its changes again as the
 * IsDraggingChanged event. The start of a drag on any Thumb inside the bar sets it true, and the
 * end of the drag sets it false. IsStandalone is a plain flag, default true, that nothing here
 * reads.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A scroll bar that reports when its thumb is being dragged and knows whether it stands
    /// alone or belongs to a scrolling control.
    /// </summary>
    public class ScrollBar : System.Windows.Controls.Primitives.ScrollBar
    {
        public static readonly DependencyProperty IsStandaloneProperty =
            DependencyProperty.Register(nameof(IsStandalone), typeof(bool), typeof(ScrollBar), new PropertyMetadata(true));

        /// <summary>
        /// The property is registered read-only, so only this class, which holds the key, can set
        /// it. The callback runs only on real changes, so it never fires twice in a row for the
        /// same state.
        /// </summary>
        private static readonly DependencyPropertyKey IsDraggingPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsDragging), typeof(bool), typeof(ScrollBar), new PropertyMetadata(false, OnIsDraggingChanged));

        public static readonly DependencyProperty IsDraggingProperty = IsDraggingPropertyKey.DependencyProperty;

        public ScrollBar()
        {
            // handledEventsToo is true, so the drag events still arrive after an inner element
            // marks them handled.
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((s, e) => SetValue(IsDraggingPropertyKey, true)), true);
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) => SetValue(IsDraggingPropertyKey, false)), true);
        }

        public bool IsStandalone
        {
            get => (bool)GetValue(IsStandaloneProperty);
            set => SetValue(IsStandaloneProperty, value);
        }

        public bool IsDragging => (bool)GetValue(IsDraggingProperty);

        public event DependencyPropertyChangedEventHandler IsDraggingChanged;

        /// <summary>
        /// Forwards the framework's change arguments unchanged, with the bar as sender.
        /// </summary>
        private static void OnIsDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollBar)d).IsDraggingChanged?.Invoke(d, e);
        }
    }
}
