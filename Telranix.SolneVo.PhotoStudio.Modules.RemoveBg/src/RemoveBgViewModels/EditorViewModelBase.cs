/*
 * Calls BindIfReady on construction, so a view model created after the source image and mask exist
 * binds the current settings without waiting for an event.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

using Prism.Events;

namespace RemoveBgViewModels;
internal abstract class EditorViewModelBase : SettingsViewModelBase
{
    protected EditorViewModelBase(IImageSettingsService settingsService, IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage) : base(settingsService, eventAggregator, imageStorage)
    {
        BindIfReady();
    }
}
