/*
 * Prism event whose payload holds the old and new art board images plus a watermarked new image,
 * each possibly null.
 */
using System.Windows.Media.Imaging;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;

public class ArtBoardImageChangedEvent : PubSubEvent<ArtBoardImageChangedPayload> { }

public class ArtBoardImageChangedPayload
{
    public BitmapSource? OldImage { get; set; } 

    public BitmapSource? NewImage { get; set; }  
    
    public BitmapSource? NewImageWithWaterMark { get; set; }  
}
