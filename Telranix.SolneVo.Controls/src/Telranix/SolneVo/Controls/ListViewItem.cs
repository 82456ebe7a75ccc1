using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// An event encapsulating arguments about item clicks that occur in a ListViewBase
    /// </summary>
    public sealed class ItemClickEventArgs : RoutedEventArgs
    {
        private readonly object _clickedItem;

        /// <summary>
        /// Starts false; a handler sets it to true to ask the raiser to skip the click action, and
        /// the raiser has to read it back after the event has been routed.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Internal so only code in this assembly can raise item clicks; the clicked item is fixed
        /// at construction and may be null.
        /// </summary>
        internal ItemClickEventArgs(object clickedItem, RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
            _clickedItem = clickedItem;
        }

        /// <summary>
        /// The item which was clicked
        /// </summary>
        public object ClickedItem => _clickedItem;

        /// <summary>
        /// A boolean indicating whether the click should be cancelled
        /// </summary>
        public bool Cancel { get => _cancel; set => _cancel = value; }
    }

    /// <summary>
    /// Represents a ListViewBase header
    /// </summary>
    public class ListViewBaseHeaderItem : ContentControl
    {
        /// <summary>
        /// Instantiates a new instance of the ListViewBaseHeaderItem class
        /// </summary>
        public ListViewBaseHeaderItem()
        {
        }
    }

    /// <summary>
    /// Represents a listview header
    /// </summary>
    public class ListViewHeaderItem : ListViewBaseHeaderItem
    {
        static ListViewHeaderItem()
        {
            // Points the default style lookup at a style keyed by this type; otherwise the
            // inherited ContentControl style is used and the header renders unstyled.
            DefaultStyleKeyProperty.OverrideMetadata(forType: typeof(ListViewHeaderItem), typeMetadata: new FrameworkPropertyMetadata(defaultValue: typeof(ListViewHeaderItem)));
        }

        /// <summary>
        /// Instantiates a new instance of the ListViewHeaderItem class
        /// </summary>
        public ListViewHeaderItem()
        {
        }
    }

    /// <summary>
    /// Represents a gridview header
    /// </summary>
    public class GridViewHeaderItem : ListViewBaseHeaderItem
    {
        static GridViewHeaderItem()
        {
            // Same override as the list view header, but keyed to GridViewHeaderItem so grid
            // headers and list headers can carry separate default styles.
            DefaultStyleKeyProperty.OverrideMetadata(forType: typeof(GridViewHeaderItem), typeMetadata: new FrameworkPropertyMetadata(defaultValue: typeof(GridViewHeaderItem)));
        }
        /// <summary>
        /// Instantiates a new instance of the GridViewHeaderItem class
        /// </summary>
        public GridViewHeaderItem()
        {
        }
    }

    /// <summary>
    /// Represents an item in a list view.
    /// </summary>
    public class ListViewItem : SelectorItem
    {
        static ListViewItem()
        {
            // Without this override, the item keeps the SelectorItem default style key and picks
            // up that type's template instead of a style keyed to ListViewItem; subclasses that
            // want their own style must override it again.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewItem), new FrameworkPropertyMetadata(typeof(ListViewItem)));
        }

        /// <summary>
        /// Instantiates a new instance of the ListViewItem class
        /// </summary>
        public ListViewItem()
        {
        }

        /// <summary>
        /// Identifies the <see cref="UseSystemFocusVisuals" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseSystemFocusVisualsProperty = DependencyProperty.Register(nameof(UseSystemFocusVisuals), typeof(bool), typeof(ListViewItem), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="FocusVisualMargin" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusVisualMarginProperty = DependencyProperty.Register("FocusVisualMargin", typeof(Thickness), typeof(ListViewItem), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets a value that indicates whether to use system focus visuals for interaction instead of custom focus visuals.
        /// </summary>
        /// <value>
        /// True to use system focus visuals for interaction; false to use custom focus visuals. The default is false.
        /// </value>
        public bool UseSystemFocusVisuals
        {
            get => (bool)GetValue(UseSystemFocusVisualsProperty);
            set => SetValue(UseSystemFocusVisualsProperty, value);
        }

        /// <summary>
        /// Gets or sets the margin around when an item has focus visual feedback displayed around it.
        /// </summary>
        /// <value>
        /// A thickness used to determine the distance that focus visual feedback will display around an item. The default is 0,0,0,0.
        /// </value>
        public Thickness FocusVisualMargin
        {
            get => (Thickness)GetValue(FocusVisualMarginProperty);
            set => SetValue(FocusVisualMarginProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ContentTransitions" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTransitionsProperty = DependencyProperty.Register("ContentTransitions", typeof(TransitionCollection),
            typeof(ListViewItem), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the transitions that are played when adding or removing an item.
        /// </summary>
        /// <value>
        /// The default value is null.
        /// </value>
        public TransitionCollection ContentTransitions
        {
            // The cast accepts null, which is the registered default, so callers must handle a
            // missing collection.
            get => (TransitionCollection)GetValue(ContentTransitionsProperty);
            set => SetValue(ContentTransitionsProperty, value);
        }
    }
}
