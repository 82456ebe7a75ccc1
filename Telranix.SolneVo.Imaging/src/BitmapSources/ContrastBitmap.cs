/*
 * Raises contrast on pixels pulled from a chained, cancellable source. The constructor maps the
 * contrast argument c to the factor 1 + 4c and bakes a 256-entry S-curve table for 8-bit data.
 * CopyPixelsCore checks cancellation and fills the buffer from the source. It then applies a
 * linear stretch about 0.5 for Gray32Float, or the table for other formats. The static Smoothstep,
 * Lerp, Saturate and ApplyLut helpers rebuild the same curve on their own.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ContrastBitmap : CancellableChainedBitmap
    {
        #region Fields

        private float             _contrast;
        private byte[]            _contrastLut = new byte[256];
        #endregion

        #region Constructors
        public ContrastBitmap(BitmapSource source, double contrast, CancellationToken token = default)
        : base(source, token)
        {
            // For example, c = 0.25 gives 2, and c = −0.25 gives 0, which makes the table the
            // identity.
            _contrast    = 1.0f + (float)contrast * 4;

            for (int i = 0; i < 256; ++i)
            {
                float f = (float)i / 255.0f;
                // Blends the value toward its smoothstep. Factors above 1 overshoot the curve, so
                // the clamp below is required. For i = 64 and factor 2: f = 0.251 and its
                // smoothstep is 0.157, so the result is 0.064, stored as 16.
                f = MathHelper.Lerp(f, MathHelper.Smoothstep(f), _contrast);

                _contrastLut[i] = (byte)((float)(f.Clamp(0.0f, 1.0f) * 255.0f + 0.5f));
            }
        }
        #endregion

        #region Smootherstep
        public static float Smoothstep(float x)
        {
            if (x < 0) return 0;
            if (x > 1) return 1;

            float x2 = x * x;
            float x3 = x * x2;

            // Values outside [0,1] are clamped first. For example, 0.25 gives 0.156, 0.5 gives 0.5
            // and 0.75 gives 0.844.
            return -2.0f * x3 + 3.0f * x2; // (3 - 2x) * x * x
        }
        #endregion

        #region Lerp
        public static float Lerp(float x, float y, float s)
        {
            return x + (y - x) * s;
        }
        #endregion

        #region Saturate
        public static float Saturate(float x)
        {
            return (x < 0.0f) ? 0.0f : ((x > 1.0f) ? 1.0f : x);
        }
        #endregion

        #region Apply LUT
        /// <summary>
        /// Builds the constructor's curve with sigma = 1 + level·factor, so the default factor of 4
        /// matches it. It then rewrites pixels in place and returns the same array.
        /// </summary>
        private static byte[] ApplyLut(byte[] pixels, float level, float factor = 4.0f)
        {
            float sigma = 1 + level * factor;

            byte[] lut = new byte[256];
            for (int i = 0; i < 256; ++i)
            {
                float f = (float)i / 255.0f; 
                f = Saturate(MathHelper.Lerp(f, MathHelper.Smoothstep(f), sigma));
                lut[i] = (byte)(f * 255.0f + 0.5f);
            }

            for (int i = 0; i < pixels.Length; ++i)
                pixels[i] = lut[(int)pixels[i]];

            return pixels;
        }
        #endregion

        #region M:CopyPixels(Int32Rect,IntPtr,Int32,Int32)

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Checked before any pixels are copied, so a cancelled token throws
            // OperationCanceledException and leaves the buffer untouched.
            _token.ThrowIfCancellationRequested();

            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            var tgtRect = sourceRect.OffsetTo(0, 0);

            if (Format == PixelFormats.Gray32Float)
            {
                // Computes (v − 0.5)·factor + 0.5 and then clamps to [0,1]. With factor 2, 0.7
                // becomes 0.9 and 0.8 saturates to 1. This path is linear, not the table's
                // S-curve.
                IPP.SubC_32f_C1IR(0.5f, buffer, stride, tgtRect);
                IPP.MulC_32f_C1IR(_contrast, buffer, stride, tgtRect);
                IPP.AddC_32f_C1IR(0.5f, buffer, stride, tgtRect);
                IPP.Saturate_32f_C1IR(buffer, stride, tgtRect);
            }
            else
            {
                // Each 8-bit value in the rect is replaced by its table entry.
                IPP.LUT_8u_C1IR(buffer, stride, tgtRect, _contrastLut);
            }
        }

        #endregion
    }
}
