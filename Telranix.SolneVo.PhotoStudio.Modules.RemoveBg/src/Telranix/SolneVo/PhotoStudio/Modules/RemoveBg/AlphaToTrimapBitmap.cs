/*
 * Turns a grayscale mask into a three-level trimap as a Gray8 bitmap that other bitmaps can chain
 * on. On each pixel request it reads the asked region plus a margin of twice the band size. It
 * thresholds that region at 128 into background and foreground values. When the band size is
 * positive, it then marks a band around every foreground/background edge with the unknown value.
 * The band comes from a morphological gradient with a round kernel built by CreateCircularMask;
 * cancellation is checked once, when copying starts.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg
{
    public class AlphaToTrimapBitmap : CancellableChainedBitmap
    {
        /// <summary>
        /// Diameter in pixels of the round kernel; zero or less skips the unknown band entirely.
        /// </summary>
        private readonly int _bandSize;
        private readonly byte _bg;
        private readonly byte _fg;
        private readonly byte _unk;

        public AlphaToTrimapBitmap(BitmapSource mask, int bandSize, byte bg = 0, byte fg = 255, byte unk = 128, System.Threading.CancellationToken token = default) : base(mask, token)
        {
            _bandSize = bandSize;
            _bg = bg;
            _fg = fg;
            _unk = unk;
        }

        public override System.Windows.Media.PixelFormat Format => System.Windows.Media.PixelFormats.Gray8;

        /// <summary>
        /// Builds a size×size kernel holding 255 where a pixel centre lies within radius size/2 of
        /// the grid centre, else 0. For size 4: r = 2, a corner centre at (±1.5, ±1.5) gives 4.5
        /// &gt; 4, so corners are 0, while (1.5, 0.5) gives 2.5, so that cell is 255. For size 3
        /// every cell is 255, since even the corners give 1 + 1 ≤ 2.25.
        /// </summary>
        public static byte[,] CreateCircularMask(int size)
        {
            var retMask = new byte[size, size];

            double r = size * 0.5;
            double ty = 0.5 - r;

            double r2 = r * r;

            for (var j = 0; j < size; ++j)
            {
                var tx = 0.5 - r;
                var ty2 = ty * ty;

                for (var i = 0; i < size; ++i)
                {
                    var sqd = tx * tx + ty2;
                    retMask[j, i] = sqd <= r2 ? (byte)255 : (byte)0;
                    ++tx;
                }
                ++ty;
            }
            return retMask;
        }

        protected unsafe override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _token.ThrowIfCancellationRequested();
            // The margin gives the gradient real neighbours near the region's edges.
            var sourceMask = IppImage.Create(Source, sourceRect, (System.Windows.Int32Thickness)(_bandSize * 2), IppFormat.Format8u_C1, IppChannelOrder.IppC);

            try
            {
                if (_fg != 255 || _bg != 0)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        var sourceMaskPtr = (byte*)sourceMask[j];
                        var targetPtr = (byte*)(buffer + j * stride);
                        for (int i = 0; i < sourceRect.Width; i++)
                        {
                            // Pixels at or above 128 become foreground.
                            targetPtr[i] = sourceMaskPtr[i] < 128 ? _bg : _fg;
                        }
                    }
                }

                if (_bandSize > 0)
                {
                    using (var eroded = sourceMask.Clone())
                    using (var backup = sourceMask.Clone())
                    {
                        // Binarizes the whole padded image at 128 into 0 or 255 in backup, leaving
                        // sourceMask itself unchanged.
                        IPP.CompareC_8u_C1R(sourceMask, sourceMask.Stride, (byte)128, backup, backup.Stride, sourceMask.BoundsWithBorder, IppCmpOp.GreaterEq);
                        if (_fg == 255 && _bg == 0)
                        {
                            // With the default levels the binarized map already equals the
                            // thresholded output, so it is copied in place of the loop above.
                            IPP.Copy_8u_C1R(backup, backup.Stride, buffer, stride, sourceRect.OffsetTo(0, 0));
                        }
                        var kernelMask = CreateCircularMask(_bandSize);
                        // Dilation minus erosion is nonzero only near a foreground edge, which
                        // yields a band about one kernel wide.
                        IPP.MorphGradient_8u_C1R(backup, backup.Stride, eroded, eroded.Stride, eroded.BoundsWithBorder, kernelMask, new System.Windows.Int32Size(_bandSize, _bandSize), IppiBorderType.Replicate, 0);
                        // Overwrites output pixels with the unknown level wherever the gradient
                        // result is nonzero.
                        IPP.Set_8u_C1MR(_unk, buffer, stride, sourceRect.OffsetTo(0, 0), eroded, eroded.Stride);
                    }
                }

            } finally
            {
                sourceMask?.Dispose();
            }
        }
    }
}
