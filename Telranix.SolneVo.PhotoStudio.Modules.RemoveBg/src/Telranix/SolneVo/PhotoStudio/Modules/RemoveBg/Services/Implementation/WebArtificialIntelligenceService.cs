/*
 * Produces a Gray8 foreground mask the size of the source image. For Bgra32 sources the alpha
 * channel is copied directly. Other formats are downscaled and sent as BMP to a web API, and the
 * returned image is scaled back up to the source size. The network calls are awaited
 * synchronously, so the calling thread blocks until the response arrives.
 */
using System.IO;
using System.Net.Http;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.Helpers;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
	public class WebArtificialIntelligenceService : IWebArtificialIntelligenceService, IArtificialIntelligenceService
	{
        private readonly ISolnevoWebApi _solnevoWebApi;

        public WebArtificialIntelligenceService(ISolnevoWebApi solnevoWebApi)
        {
            _solnevoWebApi = solnevoWebApi;
        }

    public IppMemoryBitmap GetBackgroundImageMask(BitmapSource source)
    {
      var mask = new IppMemoryBitmap(source.PixelWidth, source.PixelHeight, PixelFormats.Gray8);
  
      if (source.Format == PixelFormats.Bgra32)
      {
        // An image that already carries transparency uses its alpha channel as the mask, with no
        // network call.
        source.CopyChannelPixels(System.Windows.Media.Channel.Alpha, mask.Buffer, mask.BufferSize, mask.Stride);
      }
      else
      {
        // The request image is resized to 320 by 320, e.g. a 1920x1080 photo is sent at that size.
        // The response is then resized back to 1920x1080 through mask.Size().
        ResizedBitmap scaled = new ResizedBitmap(source, new System.Windows.Int32Size(320, 320));

        using (Stream stream = AsBmpStream(scaled))
        using (HttpContent content = _solnevoWebApi.RemoveBackgroundAsync(stream).GetAwaiter().GetResult())
          using (var ms = new MemoryStream(content.ReadAsByteArrayAsync().GetAwaiter().GetResult()))
            using (var resizedBitmap = new ResizedBitmap(ms.ConvertToBitmapImageSafe(), mask.Size()))
            {
              // The placeholder buffer is disposed before being replaced by the resized response,
              // which is copied into a new bitmap.
              mask.Dispose();
              mask = new IppMemoryBitmap(resizedBitmap);
            }
      }

      // Freezing makes the returned mask immutable for its consumers.
      mask.Freeze();

      return mask;
    }

        private Stream AsBmpStream(BitmapSource source)
        {
            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(stream);
            // Rewinds to the start so the API reads the whole encoded image; the caller owns and
            // disposes the stream.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
	}
}
