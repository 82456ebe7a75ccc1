/*
 * Handlers for NavigationView: the toggle button flips IsPaneOpen, and the split view pane opening
 * or closing refreshes the closed-compact state, then the pane title placement.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls;

public partial class NavigationView
{
    private void OnTogglePaneButtonClick(object sender, RoutedEventArgs e)
    {
        IsPaneOpen = !IsPaneOpen;
    }

    private void OnSplitViewPaneClosed(SplitView sender, object args)
    {
        UpdateClosedCompactState();
        UpdatePaneTitlePlacement();
    }

    private void OnSplitViewPaneClosing(SplitView sender, SplitViewPaneClosingEventArgs args)
    {
    }

    private void OnSplitViewPaneOpened(SplitView sender, object args)
    {
        UpdateClosedCompactState();
        UpdatePaneTitlePlacement();
    }

    /// <summary>
    /// Any resize of the title holder triggers a recompute of the pane toggle size.
    /// </summary>
    private void OnPaneTitleHolderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdatePaneToggleSize();
    }
}
