using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Prism.Events;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;

/// <summary>
///     Document used to show/interact with the corrections
/// </summary>
public class RemoveBackgroundDocument : PhotoStudioDocument
{
    private readonly IArtBoardImageStorage _artBoardImageStorage;
    private readonly IEventAggregator _eventAggregator;
    private readonly RemoveBgUndoService _undoService;
    private readonly IImageSettingsService _imageSettingsService;

    public RemoveBackgroundDocument(IDesignerContext designerContext, IArtBoardImageStorage artBoardImageStorage, IEventAggregator eventAggregator,
        RemoveBgUndoService undoService, IImageSettingsService imageSettingsService, string fileName)
        : base(designerContext, fileName)
    {
        _undoService = undoService;
        _imageSettingsService = imageSettingsService;
        _artBoardImageStorage = artBoardImageStorage;
        _eventAggregator = eventAggregator;
        // Both handlers are subscribed for the document's lifetime; no unsubscribe is done here,
        // so the aggregator keeps raising them to this instance.
        _eventAggregator.GetEvent<BitmapPairEvent>().Subscribe(OnImageChanged);
        _eventAggregator.GetEvent<DualViewModeChangedEvent>().Subscribe(DualViewModeChanged);
    }

    public override UndoService UndoService => _undoService;

    /// <summary>
    ///     Called when the image into the document changed
    /// </summary>
    /// <param name="changed">Event data</param>
    private void OnImageChanged(BitmapPairPayload changed)
    {
        // Reset the source
        SourceChanged();
    }

    private void DualViewModeChanged(DualViewChangedPayload payload)
    {
        // Mode changes only apply when the active view is a PhotoStudioView; any other view
        // ignores the event.
        if (DesignerContext.ActiveView is PhotoStudioView photoStudioView)
        {
            // A null IsEnabled leaves SupportsDualView as it was, while the display mode is always
            // applied.
            if (payload.IsEnabled is { } enabled)
                photoStudioView.SupportsDualView = enabled;

            photoStudioView.BeforeAfterDisplayMode = payload.Mode;
        }
    }

    /// <summary>
    ///     Called to create the settings to be used with this document
    /// </summary>
    /// <returns>Document's settings</returns>
    protected override RenderSettings CreateSettings()
    {
        return new RenderSettings();
    }

    /// <summary>
    ///     Called to create the default view
    /// </summary>
    /// <returns>Default view</returns>
    public override IDocumentView CreateDefaultView()
    {
        // Each call builds a new view and view model bound to this document, so views share the
        // document's undo service.
        return new RemoveBackgroundView(new RemoveBackgroundViewModel(this, _artBoardImageStorage, _imageSettingsService));
    }

    /// <summary>
    ///     Checks is Undo is possible for the current document
    /// </summary>
    public override bool CanUndo => _undoService.CanUndo;

    /// <summary>
    ///     Checks is Redo is possible for the current document
    /// </summary>
    public override bool CanRedo => _undoService.CanRedo;

    /// <summary>
    ///     Checks is Reset is possible for the current document
    /// </summary>
    public override bool CanReset => CanUndo;

    /// <summary>
    ///     Resets all corrections and returns at the starting point
    /// </summary>
    public override void Reset()
    {
        // Reset is offered only while undo is possible, since CanReset mirrors CanUndo.
        _undoService.Reset();
    }

    /// <summary>
    ///     Goes to the previous state at before the last  modification
    /// </summary>
    public override void Undo(IUndoUnitContainer container = null)
    {
        // The passed container is not forwarded; the undo service always receives null.
        _undoService.Undo(null);
    }

    /// <summary>
    ///     Goes to the state undone last; the base would redo on the document's own undo service,
    ///     which never holds this module's steps
    /// </summary>
    public override void Redo(IUndoUnitContainer container = null)
    {
        _undoService.Redo(null);
    }
}
