using System;
using System.Windows;

namespace Telranix.SolneVo.Controls;

public partial class ListViewBase
{
    /// <summary>
    /// Raised after SelectionMode changes, so the item containers can update their visual states.
    /// </summary>
    internal event EventHandler MultiSelectModeChanged;

    private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var listViewBase = (ListViewBase)d;
        listViewBase.OnSelectionModeChanged((ListViewSelectionMode)e.OldValue, (ListViewSelectionMode)e.NewValue);
        listViewBase.MultiSelectModeChanged?.Invoke(listViewBase, EventArgs.Empty);
    }
}
