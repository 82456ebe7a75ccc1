/*
 * Keeps the brush selection tool active while the view is shown and exposes it for binding.
 * ViewLoaded activates it and subscribes to ActiveToolChanged so the property is re-announced on
 * every tool switch. ViewUnloaded unsubscribes, then falls back to DummyTool only if brush
 * selection is still active.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;

namespace CloneStampViewModels;

[INotifyPropertyChanged]
internal partial class ToolSelectionViewModel : LoadedUnloadedViewModel
{
    private readonly ToolManager _toolManager;

    public ToolSelectionViewModel(ToolManager toolManager)
    {
        _toolManager = toolManager;
    }

    /// <summary>
    /// Null whenever the active tool is not a BrushSelectionTool.
    /// </summary>
    public BrushSelectionTool BrushSelectionTool => _toolManager.ActiveTool as BrushSelectionTool;

    protected override void ViewLoaded()
    {
        base.ViewLoaded();

        _toolManager.ActiveTool = _toolManager.FindTool(typeof(BrushSelectionTool));
        // Raised by hand because the handler is attached only afterwards.
        OnPropertyChanged(nameof(BrushSelectionTool));

        _toolManager.ActiveToolChanged += OnActiveToolChanged;
    }

    private void OnActiveToolChanged(object sender, ToolEventArgs e)
    {
        OnPropertyChanged(nameof(BrushSelectionTool));
    }

    protected override void ViewUnloaded()
    {
        base.ViewUnloaded();

        // Detached before the fallback switch, so the notification below is the only one raised
        // for it.
        _toolManager.ActiveToolChanged -= OnActiveToolChanged;

        // Only fall back to the pan-only tool if selection is still active; a tool picked
        // elsewhere is kept.
        if (_toolManager.ActiveTool == _toolManager.FindTool(typeof(BrushSelectionTool)))
        {
            _toolManager.ActiveTool = _toolManager.FindTool(typeof(DummyTool));
            OnPropertyChanged(nameof(BrushSelectionTool));
        }
    }
}
