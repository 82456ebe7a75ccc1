/*
 * Gives edit-mode view models access to the active edit view model's rendering engine and the
 * active document's settings, and forwards the engine's events to two overridable hooks.
 * Subclasses override OnRenderCompleted and OnRenderingStateChanged rather than handling the
 * engine's events themselves. Both hooks are wired up in OnInitialized and removed in
 * OnUninitialized.
 */
using System;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace EditViewModels;

/// <summary>
/// Base view model for all edit mode views and tools.
/// </summary>
class RenderingViewModelBase : PhotoStudioLoadedUnloadedViewModel<EditDocument, EditView, EditViewModel>
{
    public RenderingViewModelBase(IViewService viewService) : base(viewService)
    {
    }

    /// <summary>
    /// Re-read from the active view model on every access, so it follows view switches; the value
    /// is null when no view is active.
    /// </summary>
    protected RenderingEngine? RenderingEngine => ActiveViewModel?.renderer;
    protected EditSettings? Settings => ActiveDocument?.Settings;

    protected override void OnActiveViewChanged()
    {
        base.OnActiveViewChanged();
        // Tells bindings that both derived properties may now point at another engine and
        // settings.
        OnPropertyChanged(nameof(RenderingEngine));
        OnPropertyChanged(nameof(Settings));
    }

    protected override void OnUninitialized()
    {
        // Unsubscribing before the base teardown stops engine events from reaching this view model
        // after it is uninitialized.
        RenderingEngine!.RenderCompleted -= OnRenderingEngineRenderCompleted;
        RenderingEngine.StateChanged -= OnRenderingEngineStateChanged;

        base.OnUninitialized();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // If the engine already finished rendering before initialization, the subclass gets one
        // completion call now instead of waiting for the next render.
        if (RenderingEngine!.State == RenderingEngineState.Ready)
        {
            OnRenderCompleted();
        }
        RenderingEngine.RenderCompleted += OnRenderingEngineRenderCompleted;
        RenderingEngine.StateChanged += OnRenderingEngineStateChanged;
    }

    private void OnRenderingEngineStateChanged(object? sender, EventArgs e)
    {
        OnRenderingStateChanged();
    }

    private void OnRenderingEngineRenderCompleted(object? sender, RenderCompletedEventArgs e)
    {
        OnRenderCompleted();
    }

    protected virtual void OnRenderCompleted()
    {
    }

    protected virtual void OnRenderingStateChanged()
    {
    }
}
