using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Telranix.SolneVo.Controls;
/// <summary>
/// Behavior allowing to handle <see cref="IndexedList.IsAddButtonVisible"/> on an <see cref="IndexedList.ItemsPanel"/>.
/// </summary>
public class IndexedListItemsPanelBehavior : Behavior<Panel>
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

        if (indexedList == null && !AssociatedObject.IsLoaded)
        {
            AssociatedObject.Loaded += associatedObjectLoaded;
            return;
        }

        if (indexedList != null)
        {
            // Both checks name the same type, so the second branch never runs.
            if (AssociatedObject is UniformGrid)
            {
                AssociatedObject.SetBinding(System.Windows.Controls.Primitives.UniformGrid.FirstColumnProperty, new Binding("IsAddButtonVisible")
                {
                    Source = indexedList,
                    Converter = new BooleanToFirstColumnConverter()
                });
            }
            else if (AssociatedObject is System.Windows.Controls.Primitives.UniformGrid)
            {
                AssociatedObject.SetBinding(System.Windows.Controls.Primitives.UniformGrid.FirstColumnProperty, new Binding("IsAddButtonVisible")
                {
                    Source = indexedList,
                    Converter = new BooleanToFirstColumnConverter()
                });
            }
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
        AssociatedObject.Loaded -= associatedObjectLoaded;
        // Clears the binding set in OnAttached so the panel returns to its default FirstColumn.
        if (AssociatedObject is UniformGrid)
        {
            AssociatedObject.ClearValue(System.Windows.Controls.Primitives.UniformGrid.FirstColumnProperty);
        }
        else if (AssociatedObject is System.Windows.Controls.Primitives.UniformGrid)
        {
            AssociatedObject.ClearValue(System.Windows.Controls.Primitives.UniformGrid.FirstColumnProperty);
        }
        base.OnDetaching();
    }

    void associatedObjectLoaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.Loaded -= associatedObjectLoaded;
        OnAttached();
    }

    /// <summary>
    /// Walks up the visual tree to the nearest IndexedList and returns null when there is none. When
    /// the tree is not yet built on attach, the lookup is repeated once the panel has loaded.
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

    #region BooleanToFirstColumnConverter

    public class BooleanToFirstColumnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value would throw on the unboxing cast, so the source must always yield a
            // bool.
            return (bool)value ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding is one-way, so converting back is never supported.
            throw new NotSupportedException();
        }
    }
    #endregion
}
