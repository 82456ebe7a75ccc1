/*
 * Prism event pairing a created background mask bitmap with a source bitmap, and either may be
 * null.
 */
using System.Windows.Media.Imaging;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class ImageBackgroundMaskCreatedEvent : PubSubEvent<ImageBackgroundMaskCreatedPayload> { }

public class ImageBackgroundMaskCreatedPayload
{
    public BitmapSource? Mask { get; set; }  

    public BitmapSource? Source { get; set; }
}
