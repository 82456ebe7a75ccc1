/*
 * Exposes a matting result as a chained bitmap through one of two back ends chosen by type. Type 0
 * builds a SharedMatting from temporary IPP images of the image and trimap and expands the known
 * regions right away. Any other type builds a Trimap with that render type. Pixel copies go to
 * whichever back end exists, and both back ends raise progress through this object's Progress
 * event.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using SolneVo.Imaging;


namespace Telranix.SolneVo.Imaging
{
    public class SharedMattingBitmap2 : ChainedBitmap
    {
        private readonly Trimap? trimap;
        private readonly CancellationToken token;
        private readonly SharedMatting? matting;
        private readonly SharedMattingProgressDelegate? sharedProgress;

        public SharedMattingBitmap2(BitmapSource image, BitmapSource trimap, CancellationToken token, int type)
            : base(trimap)
        {
            // Exactly one of matting and trimap is set, depending on this branch.
            if (type == 0)
            {
                this.token = token;
                using IppImage ipp = IppImage.Create(image);
                using IppImage ipp2 = IppImage.Create(trimap);
                matting = new SharedMatting(ipp.Buffer, ipp.Stride, ipp2.Buffer, ipp2.Stride, ipp.Width, ipp.Height, IPP.GetChannelCount(ipp.Format));
                sharedProgress = SharedProgress;
                matting.SetProgressCallback(sharedProgress);
                matting.ExpandKnown();
                return;
            }

            this.trimap = new Trimap(image, trimap) { RenderType = type };
            this.trimap.Progress += OnChainedProgress;
            this.token = token;
        }

        /// <summary>
        /// Tells the native side to stop, by returning 1, when a handler set Cancel or the token
        /// has been cancelled, and returns 0 to continue.
        /// </summary>
        private int SharedProgress(SharedMattingProgress stage, int iters, int expected, float time)
        {
            var args = new SharedMattingProgressEventArgs(stage, iters, expected, time);
            Progress?.Invoke(this, args);
            return (args.Cancel || token.IsCancellationRequested) ? 1 : 0;
        }

        /// <summary>
        /// Re-raises the Trimap's progress with this bitmap as the sender.
        /// </summary>
        private void OnChainedProgress(object? sender, SharedMattingProgressEventArgs e)
            => Progress?.Invoke(this, e);


        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (matting is not null)
                matting.CopyPixels(sourceRect, buffer, stride);
            else if (trimap is not null)
                trimap.CopyPixels(sourceRect, buffer, stride);
        }



        public event SharedMattingProgressEventHandler? Progress;
    }




}
