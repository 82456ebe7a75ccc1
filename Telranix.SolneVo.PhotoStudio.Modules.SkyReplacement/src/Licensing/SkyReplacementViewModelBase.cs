/*
 * Base for sky-replacement view models that exposes the active view model's rendering engine and
 * the active document's settings, and funnels every finished render into one OnRenderReady hook.
 * OnInitialized subscribes to RenderCompleted and OnUninitialized unsubscribes, both through the
 * current engine.
 */
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

namespace Licensing;

internal class SkyReplacementViewModelBase : PhotoStudioLoadedUnloadedViewModel<SkyReplacementDocument, SkyReplacementView, SkyReplacementViewModel>
{
    public SkyReplacementViewModelBase(IViewService viewService)
        : base(viewService)
    {
    }

    #region Protected members

    protected RenderingEngine RenderingEngine => ActiveViewModel?.Engine;
    protected Settings Settings => ActiveDocument?.Settings;

    /// <summary>
    /// Both derived properties follow the active view, so a view switch re-announces them to
    /// bindings.
    /// </summary>
    protected override void OnActiveViewChanged()
    {
        base.OnActiveViewChanged();

        OnPropertyChanged(nameof(RenderingEngine));
        OnPropertyChanged(nameof(Settings));
    }

    protected override void OnUninitialized()
    {
        base.OnUninitialized();
        RenderingEngine.RenderCompleted -= OnRenderCompleted;
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The handler is attached only after this check, so a render finished before
        // initialization reaches OnRenderReady here instead.
        if (RenderingEngine.State == RenderingEngineState.Ready)
            OnRenderReady();

        RenderingEngine.RenderCompleted += OnRenderCompleted;
    }

    protected virtual void InitializeInDesign()
    {
    }

    private void OnRenderCompleted(object sender, RenderCompletedEventArgs e)
    {
        OnRenderReady();
    }

    protected virtual void OnRenderReady()
    {
    }

    #endregion
}
