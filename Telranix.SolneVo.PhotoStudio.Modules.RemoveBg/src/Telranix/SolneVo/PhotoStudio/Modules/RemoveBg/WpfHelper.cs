using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg;

/// <summary>
/// Visual tree searches by type and, when a name is given, by element name.
/// </summary>
public static class WpfHelper
{
    /// <summary>
    /// The nearest ancestor of type T (with the given name unless it is null), or null.
    /// </summary>
    public static T FindVisualParent<T>(DependencyObject child, string name) where T : DependencyObject
    {
        var parent = child == null ? null : VisualTreeHelper.GetParent(child);
        while (parent != null)
        {
            if (parent is T found && (name == null || (parent as FrameworkElement)?.Name == name))
                return found;
            parent = VisualTreeHelper.GetParent(parent);
        }
        return null;
    }

    /// <summary>
    /// The first descendant of type T (with the given name unless it is null), or null; only the
    /// direct children are searched unless recursive is set.
    /// </summary>
    public static T FindVisualChild<T>(DependencyObject parent, string name, bool recursive) where T : DependencyObject
    {
        if (parent == null)
            return null;
        int count = VisualTreeHelper.GetChildrenCount(parent);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T found && (name == null || (child as FrameworkElement)?.Name == name))
                return found;
        }
        if (recursive)
        {
            for (int i = 0; i < count; i++)
            {
                var found = FindVisualChild<T>(VisualTreeHelper.GetChild(parent, i), name, true);
                if (found != null)
                    return found;
            }
        }
        return null;
    }
}
