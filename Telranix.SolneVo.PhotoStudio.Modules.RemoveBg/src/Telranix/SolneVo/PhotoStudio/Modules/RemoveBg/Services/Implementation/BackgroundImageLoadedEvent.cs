/*
 * Prism event whose payload carries a loaded background bitmap, which may be null.
 */
using System.Windows.Media.Imaging;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class BackgroundImageLoadedEvent : PubSubEvent<BackgroundImageLoadedPayload> { }

public class BackgroundImageLoadedPayload
{
    public BitmapSource? Source { get; set; } 
}
