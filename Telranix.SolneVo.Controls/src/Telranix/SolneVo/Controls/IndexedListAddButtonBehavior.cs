using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Behavior allowing to handle <see cref="IndexedList.IsAddButtonVisible"/> on the add button of an <see cref="IndexedList"/>.
/// </summary>
public class IndexedListAddButtonBehavior : Behavior<ButtonBase>
{
    /// <summary>
    /// Called after the behavior is attached to the <see cref="Behavior.AssociatedObject"/>.
    /// </summary>
    /// <remarks>
    /// Override this to hook up functionality to the <see cref="Behavior.AssociatedObject"/>.
    /// </remarks>
    protected override void OnAttached()
    {
        base.OnAttached();

        var indexedList = getIndexedList();

        if (indexedList != null)
        {
            AssociatedObject.SetBinding(UIElement.VisibilityProperty, new Binding("IsAddButtonVisible")
            {
                Source = indexedList,
                Converter = new BooleanToVisibilityConverter()
            });
        }
        else
        {
            AssociatedObject.Loaded += onAssociatedObjectLoaded;
        }
    }

    void onAssociatedObjectLoaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.Loaded -= onAssociatedObjectLoaded;

        var indexedList = getIndexedList();

        if (indexedList != null)
        {
            AssociatedObject.SetBinding(UIElement.VisibilityProperty, new Binding("IsAddButtonVisible")
            {
                Source = indexedList,
                Converter = new BooleanToVisibilityConverter()
            });
        }
    }

    /// <summary>
    /// Called when the behavior is being detached from its <see cref="Behavior.AssociatedObject"/>, but before it has actually occurred.
    /// </summary>
    /// <remarks>
    /// Override this to unhook functionality from the <see cref="Behavior.AssociatedObject"/>.
    /// </remarks>
    protected override void OnDetaching()
    {
        // Clears the binding and any local Visibility value, so the button falls back to its style
        // or default visibility.
        AssociatedObject.Loaded -= onAssociatedObjectLoaded;
        AssociatedObject.ClearValue(UIElement.VisibilityProperty);
        base.OnDetaching();
    }

    /// <summary>
    /// Visual-tree search only. Returns null when the button is outside an IndexedList or not yet
    /// in the tree.
    /// </summary>
    IndexedList getIndexedList()
    {
        DependencyObject parent = AssociatedObject;

        while (parent != null &&
               !(parent is IndexedList))
        {
            parent = VisualTreeHelper.GetParent(parent);
        }

        if (parent == null)
        {
            return null;
        }

        return parent as IndexedList;
    }
}
