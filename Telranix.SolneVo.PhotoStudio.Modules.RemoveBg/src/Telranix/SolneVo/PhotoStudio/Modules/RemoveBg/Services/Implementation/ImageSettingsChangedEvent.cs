/*
 * Prism event carrying image settings before and after a change, and either value may be null.
 */
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class ImageSettingsChangedEvent : PubSubEvent<ImageSettingsChangedPayload> { }

public class ImageSettingsChangedPayload
{
    public ImageSettings? OldSettings { get; set; }  
    public ImageSettings? NewSettings { get; set; }  
}
