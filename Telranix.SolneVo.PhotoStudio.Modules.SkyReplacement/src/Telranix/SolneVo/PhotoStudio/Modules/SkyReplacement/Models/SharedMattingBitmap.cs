/*
 * Produces pixels on demand from a colour image and a trimap. Each pixel request crops the same
 * region from both and runs CV.SharedMatting_8u_C3, writing into the caller's buffer.
 */
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    public class SharedMattingBitmap : CancellableChainedBitmap
    {
        private readonly BitmapSource _image;

        public SharedMattingBitmap(BitmapSource image, BitmapSource trimap, CancellationToken token) : base(trimap, token)
        {
            _image = image;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // Cancellation is checked before any pixel work, so a cancelled token throws
            // OperationCanceledException to whoever requested the pixels.
            _token.ThrowIfCancellationRequested();

            using IppImage dst = IppImage.Create(_image, sourceRect);
            using IppImage trimap = IppImage.Create(Source, sourceRect);

            // Both inputs are cropped to sourceRect, so dst.Size matches the requested region.
            CV.SharedMatting_8u_C3(dst, dst.Stride, trimap, trimap.Stride, buffer, stride, dst.Size);
        }
    }
}
