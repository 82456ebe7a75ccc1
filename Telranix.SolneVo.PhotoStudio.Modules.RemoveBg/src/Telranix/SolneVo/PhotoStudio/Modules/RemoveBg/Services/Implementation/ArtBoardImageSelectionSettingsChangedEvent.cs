/*
 * Prism event announcing changed art board selection settings, with new and old values in the
 * payload, either possibly null.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class ArtBoardImageSelectionSettingsChangedEvent : PubSubEvent<ArtBoardImageSelectionSettingsChangedPayload> { }

public class ArtBoardImageSelectionSettingsChangedPayload
{
    public SelectionSettings? NewSettings { get; set; }  

    public SelectionSettings? OldSettings { get; set; }  
}
