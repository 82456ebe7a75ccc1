/*
 * Produces a vignetted view of a chained source bitmap. CopyPixelsCore fills the caller's buffer
 * from the source and applies an inverse gamma step. It may then run an SSE2 routine with the
 * stored amount, mid-point and feather, and it finishes with the forward gamma step. The public
 * constructor fixes these parameters and a radius derived from the source's pixel size, CodePath
 * decides whether the SSE routine may run, and CopyCore carries all of this state into clones.
 * PerformVignetting is a separate planar routine that scales float samples in place by a 16-bit
 * mask.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using static System.MathHelper;
using Math = System.Math;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Implements a vignetting image using a single chained bitmap.
    /// </summary>
    public class VignettingBitmap : ChainedBitmap
    {
        /// <summary>
        /// Amount, mid-point and feather are floats cast from the constructor's doubles, and
        /// CopyPixelsCore hands them unchanged to the SSE routine.
        /// </summary>
        float  _amount;
        float  _midPoint;
        float _feather;
        float _ratio;
        float _scale;
        /// <summary>
        /// Set once in the public constructor from the source size and mid-point; after that,
        /// CopyCore is the only place that writes it.
        /// </summary>
        float _radius;
        /// <summary>
        /// Backs CodePath. The public constructor doesn't assign it, so the SSE route needs a
        /// caller to set CodePath to CodePath.SSE or a clone to inherit that value.
        /// </summary>
        CodePath _sse2Status;

        /// <summary>
        /// VignettingBitmap's constructor.
        /// </summary>
        protected VignettingBitmap()
        {
        }

        /// <summary>
        /// Creates a vignetting bitmap that chains another.
        /// </summary>
        /// <param name="source">Chained source bitmap.</param>
        public VignettingBitmap(BitmapSource source, double amount, double midPoint, double feather)
            : base(source)
        {
            // With _ratio fixed at 1, _scale is also 1, so the height term of the radius isn't
            // stretched; a ratio of 2 would halve that term.
            _ratio = 1;
            _scale = 1.0f / _ratio;

            _radius = Hypot((float)source.PixelWidth * 0.5f, (float)source.PixelHeight * 0.5f * _scale);
            // Scales the radius by 2^(2·midPoint − 1). A mid-point of 0.5 gives a factor of 1 and
            // leaves it as is, 1 doubles it and 0 halves it.
            _radius *= (float)Math.Pow(2.0, midPoint * 2.0 - 1.0);

            _amount   = (float)amount;
            _midPoint = (float)midPoint;
            _feather = (float)feather;
        }

        /// <summary>
        /// CopyPixelsCore reads this on every call, so a change affects only later copies; CopyCore
        /// carries it into clones.
        /// </summary>
        public CodePath CodePath
        {
            get { return _sse2Status; }
            set { _sse2Status = value; }
        }

        #region Bitmap implementation
        /// <summary>
        /// Read pixels from bitmaps. This is where the vignetting predicate is applied. 
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // 1) Copy in the sub-rect of the source image into the buffer
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // 2) Honours the client offset.
            Int32Rect rcd = sourceRect.OffsetTo(0, 0);

            // 3) Applies the vignetting to the linearised buffer content.
            IPP.GammaInv_32f_AC4IR(buffer, stride, rcd, (float)0.0, (float)1);
            // The SSE routine is used only for 128-bit formats, that is four 32-bit floats per
            // pixel. For any other format or code path, the buffer gets only the gamma pair.
            if (this.CodePath == CodePath.SSE && Format.BitsPerPixel == 128)
            {
                // Checks the buffer address and stride before the vectorised call. If the check
                // fails, no vignetting is applied to this copy.
                if (SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
                {
                    // The routine gets the whole image size and the original sourceRect with its
                    // offset, while the gamma calls get rcd, which starts at the buffer's origin.
                    Int32Size size = new Int32Size(PixelWidth, PixelHeight);
                    SSE.ImageVignetting_Rgba128F_SSE2(buffer, stride, ref sourceRect, ref size, _amount, _midPoint, _feather);
                }
            }

            // Uses the same rcd and 0..1 range as the inverse step and runs whether or not the SSE
            // routine ran, so the two gamma calls always come as a pair.
            IPP.GammaFwd_32f_AC4IR(buffer, stride, rcd, (float)0.0, (float)1);
        }

        private unsafe void PerformVignetting_1f(float* dstPixels, int dstWidth, Int32Rect rect, float[] colorMetrics, float2 saturationAndRatio)
        {
        }

        /// <summary>
        /// Multiplies planar float samples in place by a per-pixel 16-bit mask divided by
        /// 2^divider, capping results at 1.0 with no lower clamp. Image rows advance by stridePix
        /// floats and mask rows by maskStride ushorts. Channel planes sit planeOffset floats apart
        /// and all share one mask value per pixel. With divider 15, a mask of 16384 halves a sample
        /// and 32768 keeps it, while 49152 turns 0.8 into 1.2, which is capped to 1.0.
        /// </summary>
        private unsafe void PerformVignetting(float* dstPixels, ushort* maskPixels, int myCount, int pixelCount, int channelsCount, int stridePix, int planeOffset, int maskStride, int divider)
        {
            switch (channelsCount)
            {
                case 1:
                    // The uint counters are compared with the int counts as long values, so zero
                    // or negative myCount or pixelCount runs no iterations.
                    for (uint y = 0; y < myCount; y++)                 // For each pixel row
                    {
                        for (uint x = 0; x < pixelCount; x++)	    // Go across all pixels in row
                        {
                            float redPixel   = *(dstPixels + x);

                            var maskValue = *(maskPixels + x * 1);
                            // 1 << divider is an int shift that uses only the low five bits of
                            // divider, so divider 31 gives a negative divisor and 32 gives 1.
                            var blendValue = ((float)maskValue / (1 << divider));

                            redPixel = Math.Min(redPixel * blendValue, 1.0F);

                            *(dstPixels + x) = redPixel;
                        }

                        dstPixels += stridePix; // Go to next row
                        maskPixels += maskStride;
                    }
                    break;
                case 3:
                    // The three planes advance together by stridePix per row, so one mask pointer
                    // serves all of them.
                    float* redLinePixels   =  dstPixels;
                    float* greenLinePixels =  redLinePixels   + planeOffset;
                    float* blueLinePixels  =  greenLinePixels + planeOffset;
                    for (uint y = 0; y < myCount; y++)                 // For each pixel row
                    {
                        for (uint x = 0; x < pixelCount; x++)	    // Go across all pixels in row
                        {
                            float redPixel   = *(redLinePixels + x);
                            float greenPixel = *(greenLinePixels + x);
                            float bluePixel  = *(blueLinePixels + x);

                            var maskValue = *(maskPixels + x * 1);
                            var blendValue = ((float)maskValue / (1 << divider));

                            redPixel = Math.Min(redPixel * blendValue, 1.0F);
                            greenPixel = Math.Min(greenPixel * blendValue, 1.0F);
                            bluePixel = Math.Min(bluePixel * blendValue, 1.0F);

                            *(redLinePixels + x) = redPixel;
                            *(greenLinePixels + x) = greenPixel;
                            *(blueLinePixels + x) = bluePixel;
                        }

                        redLinePixels += stridePix; // Go to next row
                        greenLinePixels += stridePix; // Go to next row
                        blueLinePixels += stridePix; // Go to next row
                        maskPixels += maskStride;
                    }
                    break;
                // Alpha is scaled by the same mask as the colour channels, so a mask value below 1
                // also lowers alpha.
                case 4:
                    float* redLinePix = dstPixels;
                    float* greenLinePix = redLinePix + planeOffset;
                    float* blueLinePix = greenLinePix + planeOffset;
                    float* alphaLinePix = blueLinePix + planeOffset;
                    for (uint y = 0; y < myCount; y++)                 // For each pixel row
                    {
                        for (uint x = 0; x < pixelCount; x++)	    // Go across all pixels in row
                        {
                            float redPixel   = *(redLinePix + x);
                            float greenPixel = *(greenLinePix + x);
                            float bluePixel  = *(blueLinePix + x);
                            float alphaPixel = *(alphaLinePix + x);

                            var maskValue = *(maskPixels + x * 1);
                            var blendValue = ((float)maskValue / (1 << divider));

                            redPixel   = Math.Min(redPixel * blendValue, 1.0F);
                            greenPixel = Math.Min(greenPixel * blendValue, 1.0F);
                            bluePixel  = Math.Min(bluePixel * blendValue, 1.0F);
                            alphaPixel = Math.Min(alphaPixel * blendValue, 1.0F);

                            *(redLinePix + x)   = redPixel;
                            *(greenLinePix + x) = greenPixel;
                            *(blueLinePix + x)  = bluePixel;
                            *(alphaLinePix + x) = alphaPixel;
                        }

                        redLinePix += stridePix; // Go to next row
                        greenLinePix += stridePix; // Go to next row
                        blueLinePix += stridePix; // Go to next row
                        alphaLinePix += stridePix; // Go to next row

                        maskPixels += maskStride;
                    }
                    break;
                default:
                    // Any other channel count walks one whole plane at a time. The mask pointer
                    // restarts for each plane, so every channel sees the same mask rows.
                    for (uint c = 0; c < channelsCount; c++)
                    {
                        float* pix = dstPixels;
                        ushort* mpix = maskPixels;
                        for (uint y = 0; y < myCount; y++)                 // For each pixel row
                        {
                            for (uint x = 0; x < pixelCount; x++)	    // Go across all pixels in row
                            {
                                float pixel = *(pix + x);

                                var maskValue = *(mpix + x * 1);
                                var blendValue = ((float)maskValue / (1 << divider));

                                pixel = Math.Min(pixel * blendValue, 1.0F);

                                *(pix + x) = pixel;
                            }

                            pix  += stridePix; // Go to next row
                            mpix += maskStride;
                        }

                        // Moves to the next plane. pix and mpix are reset from dstPixels and
                        // maskPixels at the top of each pass.
                        dstPixels += planeOffset;
                    }
                    break;
            }
        }
        #endregion // implementation

        #region Clone

        /// <summary>
        /// Returns a modifiable clone of this bitmap.
        /// </summary>
		public new VignettingBitmap Clone()
		{
			return (VignettingBitmap)base.Clone();
		}

        /// <summary>
        /// Returns a modifiable clone of this bitmap using its current values.
        /// </summary>
		public new VignettingBitmap CloneCurrentValue()
		{
			return (VignettingBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// Implementation of <see cref="Freezable.CopyCore(Freezable)"/>.
		/// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			// The base state is copied first. The cast on the next line throws
			// InvalidCastException if sourceBitmap is not a VignettingBitmap.
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen); // Copy synchronized 

            VignettingBitmap wsrc = (VignettingBitmap)sourceBitmap;
            this._amount = wsrc._amount;
            this._midPoint = wsrc._midPoint;
            this._feather = wsrc._feather;
            this._ratio = wsrc._ratio;
            this._scale = wsrc._scale;
            this._radius = wsrc._radius;
            // The code path is copied too, so a clone keeps using the SSE routine if the original
            // did.
            this._sse2Status = wsrc._sse2Status;
		}
		#endregion // Clone
    }
}
