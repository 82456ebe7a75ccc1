/*
 * Chained bitmap sources that each wrap a source image and change its pixels, plus a cache of file
 * textures. DehazedBitmap does the main work. When pixels are requested, it reads the source
 * region with a border and estimates or takes the airlight colour. It builds a transmission map
 * from the eroded per-pixel channel minimum, refines that map with a guided filter against a
 * grayscale copy, then hands both to the dehaze routine, with or without a mask. DitheredBitmap
 * lets the base class copy pixels and then adds grain in place. Each bitmap class copies its own
 * fields in CopyCore after the base copy, and TextureCache hands out lazily loaded textures keyed
 * by size and file name under a lock.
 */
using Telranix.SolneVo.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Holds a blur kernel and a per-instance lock object that Deconvolve passes to every forward
    /// and inverse FFT call.
    /// </summary>
    public class DebluredBitmap : ChainedBitmap
    {
        /// <summary>
        /// The lock is created here too, so instances built through this constructor still have one
        /// to pass to the FFT calls.
        /// </summary>
        protected DebluredBitmap()
        {
            this.fftLock = new object();
        }

        public DebluredBitmap(BitmapSource source, BitmapSource kernel, float min = 0f, float max = 1f) : base(source)
        {
            this.fftLock = new object();
            this.min = min;
            this.max = max;
            this.kernel = kernel;
        }

        /// <summary>
        /// Wiener-style deconvolution done in place on the bitmap. Both the image and the kernel
        /// are padded to a common size and transformed, and each image frequency bin is multiplied
        /// by conj(K)/(|K|^2 + noise). The inverse transform is then written back over the bitmap's
        /// own buffer.
        /// </summary>
        private unsafe void Deconvolve(MemoryBitmap bitmap, float noise)
        {
            // Padding to image plus kernel minus one stops the circular FFT convolution from
            // wrapping. For example, a 100x80 image with a 5x5 kernel gives 104x84.
            int paddedWidth = bitmap.PixelWidth + this.kernel.PixelWidth - 1;
            int paddedHeight = bitmap.PixelHeight + this.kernel.PixelHeight - 1;
            // Counts the complex bins of a real-input transform, which keeps only width/2+1
            // columns. For 104x84 that is 53*84 = 4452.
            int spectrumSize = (paddedWidth / 2 + 1) * paddedHeight;
            fftwImage image = new fftwImage(paddedWidth, paddedHeight);
            image.WriteAndPadSpatialShift(bitmap, 0, 0, 0f);
            fftwImage kernelImage = new fftwImage(paddedWidth, paddedHeight);
            // The kernel is written offset by minus half its size (-2,-2 for a 5x5 kernel), so its
            // middle rather than its corner lines up with the image origin.
            kernelImage.WriteAndPadSpatialShift(this.kernel, -this.kernel.PixelWidth / 2, -this.kernel.PixelHeight / 2, 0f);
            fftwImageFFT imageSpectrum = image.FFT(this.fftLock);
            fftwImageFFT kernelSpectrum = kernelImage.FFT(this.fftLock);
            Complex* imagePtr = imageSpectrum.Buffer;
            Complex* kernelPtr = kernelSpectrum.Buffer;
            // Both spectra have the same padded size, so the two pointers step through matching
            // bins together.
            for (int i = 0; i < spectrumSize; i++)
            {
                Complex filter = Complex.Conjugate(*kernelPtr);
                float magnitude = (*kernelPtr++).Magnitude;
                // The noise term keeps the divisor above zero where the kernel spectrum vanishes.
                // For example, with |K| = 0.5 and noise 0.01, conj(K) is scaled by 1/(0.25+0.01) ≈
                // 3.85.
                filter *= (Complex)(1f / (magnitude * magnitude + noise));
                *imagePtr *= filter;
                imagePtr++;
            }
            IntPtr buffer = bitmap.Buffer;
            int stride = bitmap.Stride;
            // The inverse transform is copied into the input bitmap at its own stride, so the
            // caller's bitmap holds the result.
            imageSpectrum.FFTI(this.fftLock).Copy(buffer, stride);
        }

        public DebluredBitmap Clone()
        {
            return (DebluredBitmap)base.Clone();
        }

        public DebluredBitmap CloneCurrentValue()
        {
            return (DebluredBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            DebluredBitmap debluredBitmap = (DebluredBitmap)sourceBitmap;
            // The kernel is cloned rather than shared, so the copy and the source do not hold the
            // same kernel object.
            this.kernel = debluredBitmap.kernel.CloneCurrentValue();
        }

        private BitmapSource kernel;

        private float min;

        private float max;

        private object fftLock;
    }

    /// <summary>
    /// Stores five amounts, narrowed from double to float, next to a trapezoid weighting helper.
    /// </summary>
    public class DebugBitmap : ChainedBitmap
    {
        protected DebugBitmap()
        {
        }

        public DebugBitmap(BitmapSource source, double amount1, double amount2, double amount3, double amount4, double amount5) : base(source)
        {
            this.amount1 = (float)amount1;
            this.amount2 = (float)amount2;
            this.amount3 = (float)amount3;
            this.amount4 = (float)amount4;
            this.amount5 = (float)amount5;
        }

        /// <summary>
        /// Piecewise weight that is 0 at or outside start and end. It rises linearly to 1 at
        /// rampEnd, stays 1 through plateauEnd, and falls linearly to 0 at end. With 0, 0.2, 0.6,
        /// 1: value 0.1 gives 0.5, and value 0.8 gives 1 - 0.2/0.4 = 0.5.
        /// </summary>
        private float GetTrapezoidWeight(float value, float start, float rampEnd, float plateauEnd, float end)
        {
            float weight;
            if (value >= rampEnd && value <= plateauEnd)
            {
                weight = 1f;
            }
            else if (value > start && value < rampEnd)
            {
                // The divisor is held at 0.01 or more. A ramp narrower than that rises more slowly
                // than its width alone would give.
                weight = (value - start) / Math.Max(0.01f, rampEnd - start);
            }
            else if (value > plateauEnd && value < end)
            {
                weight = 1f - (value - plateauEnd) / Math.Max(0.01f, end - plateauEnd);
            }
            else
            {
                weight = 0f;
            }
            return weight;
        }

        public DebugBitmap Clone()
        {
            return (DebugBitmap)base.Clone();
        }

        public DebugBitmap CloneCurrentValue()
        {
            return (DebugBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The five amounts are plain floats, so copying them is enough for the clone to hold its
        /// own values.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            DebugBitmap debugBitmap = (DebugBitmap)sourceBitmap;
            this.amount1 = debugBitmap.amount1;
            this.amount2 = debugBitmap.amount2;
            this.amount3 = debugBitmap.amount3;
            this.amount4 = debugBitmap.amount4;
            this.amount5 = debugBitmap.amount5;
        }

        private float amount1;

        private float amount2;

        private float amount3;

        private float amount4;

        private float amount5;
    }

    /// <summary>
    /// Removes atmospheric haze using the dark channel prior algorithm [He2009].
    /// </summary>
    /// <remarks>
    /// [He2009] He, K. and Sun, J. and Tang, J. (2009) Single Image Haze Removal Using Dark Channel Prior.
    /// In Proceedings of IEEE Conference on Computer Vision Pattern Recognition, pages 1956-1963.
    /// </remarks>
    public partial class DehazedBitmap : MaskedBitmapEx
    {
        protected DehazedBitmap()
        {
        }

        /// <summary>
        /// A fixed airlight is wrapped in an already-known Lazy, so CopyPixelsCore reads it the
        /// same way as an estimated one.
        /// </summary>
        public DehazedBitmap(BitmapSource source, double amount, int radius, Color airlight, int refineRadius = 20, double refineEpsilon = 0.001, double w = 0.9, double t0 = 0.1) : base(source)
        {
            this.amount = (float)amount;
            this.radius = radius;
            this.airlight = new Lazy<Color>(() => airlight);
            this.refineRadius = refineRadius;
            this.refineEpsilon = (float)refineEpsilon;
            this.w = (float)w;
            this.t0 = (float)t0;
        }

        /// <summary>
        /// A null airlight switches to automatic estimation from the last entry of the hierarchy
        /// returned by GetHierarchy(false).
        /// </summary>
        public DehazedBitmap(BitmapSource source, double amount, int radius, Lazy<Color> airlight, int refineRadius = 20, double refineEpsilon = 0.001, double w = 0.9, double t0 = 0.1) : base(source)
        {
            this.amount = (float)amount;
            this.radius = radius;
            this.airlight = airlight;
            if (this.airlight == null)
            {
                // The hierarchy is captured now, but the estimate runs only when the Lazy value is
                // first read, and then once.
                List<BitmapSource> hierarchy = this.GetHierarchy(false);
                this.airlight = new Lazy<Color>(() => DehazedBitmap.GetEstimatedAirlight(hierarchy[hierarchy.Count - 1], 1.0));
            }
            this.refineRadius = refineRadius;
            this.refineEpsilon = (float)refineEpsilon;
            this.w = (float)w;
            this.t0 = (float)t0;
        }

        /// <summary>
        /// Scores one block by copying it into an 8-bit gray or 8-bit RGB IppImage, chosen by the
        /// source's channel count.
        /// </summary>
        private static double GetBlockScore(BitmapSource source, Int32Rect rect)
        {
            double result;
            if (source.Format.ChannelCount() == 1)
            {
                using (IppImage grayImage = IppImage.Create(source, rect, default(Int32Thickness), IppFormat.ippFormat_8u_C1, IppChannelOrder.RGB, null, IppiBorderType.ippBorderDefault, null))
                {
                    result = DehazedBitmap.GetScore(grayImage);
                }
            }
            else
            {
                using (IppImage colorImage = IppImage.Create(source, rect, default(Int32Thickness), IppFormat.ippFormat_8u_C3, IppChannelOrder.RGB, null, IppiBorderType.ippBorderDefault, null))
                {
                    result = DehazedBitmap.GetScore(colorImage);
                }
            }
            return result;
        }

        /// <summary>
        /// Mean minus standard deviation favours bright, flat blocks. A block with mean 200 and
        /// deviation 10 scores 190 and beats one with mean 150 and deviation 5, which scores 145.
        /// </summary>
        private static double GetScore(IppImage image)
        {
            if (image.Format == IppFormat.ippFormat_8u_C1)
            {
                double mean;
                double stdDev;
                IPP.Mean_StdDev_8u_C1R(image, image.Stride, image.Bounds, out mean, out stdDev);
                return mean - stdDev;
            }
            if (image.Format != IppFormat.ippFormat_8u_C3)
            {
                throw new NotImplementedException();
            }
            double mean1;
            double stdDev1;
            // Channels are selected by index 1, 2 and 3, and the colour score is the sum of the
            // three per-channel scores.
            IPP.Mean_StdDev_8u_C3CR(image, image.Stride, image.Bounds, 1, out mean1, out stdDev1);
            double mean2;
            double stdDev2;
            IPP.Mean_StdDev_8u_C3CR(image, image.Stride, image.Bounds, 2, out mean2, out stdDev2);
            double mean3;
            double stdDev3;
            IPP.Mean_StdDev_8u_C3CR(image, image.Stride, image.Bounds, 3, out mean3, out stdDev3);
            return mean1 - stdDev1 + (mean2 - stdDev2) + (mean3 - stdDev3);
        }

        private static Color GetBrightestColor(BitmapSource source, Int32Rect rect)
        {
            Color result;
            if (source.Format.ChannelCount() == 1)
            {
                using (IppImage grayImage = IppImage.Create(source, rect, default(Int32Thickness), IppFormat.ippFormat_8u_C1, IppChannelOrder.RGB, null, IppiBorderType.ippBorderDefault, null))
                {
                    result = DehazedBitmap.GetBrightestColor(grayImage);
                }
            }
            else
            {
                using (IppImage colorImage = IppImage.Create(source, rect, default(Int32Thickness), IppFormat.ippFormat_8u_C3, IppChannelOrder.RGB, null, IppiBorderType.ippBorderDefault, null))
                {
                    result = DehazedBitmap.GetBrightestColor(colorImage);
                }
            }
            return result;
        }

        /// <summary>
        /// Gray input returns the largest byte as a gray colour. RGB input returns the pixel
        /// nearest to white by squared distance.
        /// </summary>
        private static unsafe Color GetBrightestColor(IppImage image)
        {
            if (image.Format == IppFormat.ippFormat_8u_C1)
            {
                byte brightest = 0;
                for (int y = 0; y < image.Height; y++)
                {
                    byte* pixel = (byte*)(void*)image[y];
                    for (int x = 0; x < image.Width; x++)
                    {
                        brightest = Math.Max(brightest, *pixel);
                        pixel++;
                    }
                }
                return Color.FromRgb(brightest, brightest, brightest);
            }
            if (image.Format == IppFormat.ippFormat_8u_C3)
            {
                // Colors.White is returned only when the region has no pixels.
                double bestDistance = double.MaxValue;
                Color closest = Colors.White;
                for (int y = 0; y < image.Height; y++)
                {
                    byte* pixel = (byte*)(void*)image[y];
                    for (int x = 0; x < image.Width; x++)
                    {
                        int dr = pixel[0] - byte.MaxValue;
                        int dg = pixel[1] - byte.MaxValue;
                        int db = pixel[2] - byte.MaxValue;
                        int distance = dr * dr + dg * dg + db * db;
                        // The comparison is strict, so on a tie the first pixel in row order wins.
                        // For example, pixel (250,240,255) has distance 25+225+0 = 250.
                        if (distance < bestDistance)
                        {
                            closest = Color.FromRgb(pixel[0], pixel[1], pixel[2]);
                            bestDistance = distance;
                        }
                        pixel += 3;
                    }
                }
                return closest;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Quad-tree search. While the region holds more than blockSize pixels, it is split into
        /// four quadrants and the one with the highest score is kept. The brightest colour of the
        /// final region is the airlight. For a 4000x3000 image always taking the top-left block:
        /// 2000x1500, 1000x750, 500x375, 250x187, 125x93, 62x46, then 31x23 = 713 pixels stops the
        /// loop. A source of blockSize pixels or fewer is searched whole.
        /// </summary>
        public static Color EstimateAirlight(BitmapSource source, int blockSize = 1024)
        {
            Int32Rect region = new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight);
            while (region.Width * region.Height > blockSize)
            {
                int halfWidth = region.Width >> 1;
                int halfHeight = region.Height >> 1;
                // The right and bottom quadrants take the leftover odd pixel, so the four blocks
                // always tile the region exactly.
                Int32Rect[] blocks = new Int32Rect[]
                {
                    new Int32Rect(region.X, region.Y, halfWidth, halfHeight),
                    new Int32Rect(region.X + halfWidth, region.Y, region.Width - halfWidth, halfHeight),
                    new Int32Rect(region.X, region.Y + halfHeight, halfWidth, region.Height - halfHeight),
                    new Int32Rect(region.X + halfWidth, region.Y + halfHeight, region.Width - halfWidth, region.Height - halfHeight)
                };
                double[] scores = new double[]
                {
                    DehazedBitmap.GetBlockScore(source, blocks[0]),
                    DehazedBitmap.GetBlockScore(source, blocks[1]),
                    DehazedBitmap.GetBlockScore(source, blocks[2]),
                    DehazedBitmap.GetBlockScore(source, blocks[3])
                };
                // The comparison is strict, so on equal scores the earlier block wins, in the
                // order top-left, top-right, bottom-left, bottom-right.
                int best = 0;
                for (int i = 1; i < scores.Length; i++)
                {
                    if (scores[best] < scores[i])
                    {
                        best = i;
                    }
                }
                region = blocks[best];
            }
            return DehazedBitmap.GetBrightestColor(source, region);
        }

        /// <summary>
        /// Estimates the airlight on the source resized by scale; a scale of 1 works on the source
        /// as it is.
        /// </summary>
        public static Color GetEstimatedAirlight(BitmapSource source, double scale)
        {
            // An exact scale of 1 skips the resize wrapper.
            if (scale == 1.0)
            {
                return DehazedBitmap.EstimateAirlight(source);
            }
            return DehazedBitmap.EstimateAirlight(new ResizedBitmap(source, scale));
        }

        public override int DesiredBorder
        {
            get
            {
                // The erosion radius plus two guided-filter radii, the same border CopyPixelsCore
                // reads. With radius 7 and refineRadius 20 that is 47.
                return this.radius + this.refineRadius * 2;
            }
        }

        /// <summary>
        /// Computes t = 1 - weight * erode(min over channels of I_c/A_c). For example, pixel
        /// (0.8,0.7,0.9) with airlight (0.9,0.9,1.0) gives ratios 0.889, 0.778 and 0.9, so the
        /// minimum is 0.778. If erosion then yields 0.6, weight 0.9 gives t = 1 - 0.54 = 0.46.
        /// </summary>
        private unsafe IppImage GetTransmissionMap(IppImage image, float[] airlightColor, int erodeSize, float weight)
        {
            IppImage transmission = new IppImage(image.Width, image.Height, IppFormat.ippFormat_32f_C1, image.BorderInMem, true, "1");
            int width = image.Width;
            int height = image.Height;
            IppFormat minimumFormat = IppFormat.ippFormat_32f_C4;
            Int32Thickness borderInMem = image.BorderInMem;
            // This scratch image's border is limited to 2*refineRadius and the loops cover that
            // border too, so erosion near the edges has real neighbours.
            IppImage minimum = new IppImage(width, height, minimumFormat, borderInMem.Min(2 * this.refineRadius), true, "1");
            Int32Rect boundsWithBorder = minimum.BoundsWithBorder;
            Int32Rect rect = boundsWithBorder.OffsetTo(0, 0);
            // Multiplying by the reciprocals divides each colour channel by the matching airlight
            // component.
            float[] scale = new float[]
            {
                1f / airlightColor[0],
                1f / airlightColor[1],
                1f / airlightColor[2],
                1f
            };
            int channelCount = IPP.GetChannelCount(image.Format);
            for (int y = 0; y < rect.Height; y++)
            {
                float* source = (float*)(void*)image.FastGetBuffer(boundsWithBorder.X, boundsWithBorder.Y + y);
                float* target = (float*)(void*)minimum.FastGetBuffer(boundsWithBorder.X, boundsWithBorder.Y + y);
                for (int x = 0; x < rect.Width; x++)
                {
                    // Each pixel's minimum over its three channels is written as one float in
                    // sequence, and the source pointer steps by the input's channel count.
                    float first = source[0] * scale[0];
                    float second = source[1] * scale[1];
                    float third = source[2] * scale[2];
                    *target = Math.Min(first, Math.Min(second, third)).Saturate();
                    target++;
                    source += channelCount;
                }
            }
            // Erosion takes the minimum over an erodeSize square, replicating edge pixels, and
            // writes it into the transmission image.
            IPP.MorphErode_32f_C1R(minimum, minimum.Stride, transmission, transmission.Stride, boundsWithBorder, null, new Int32Size(erodeSize, erodeSize), IppiBorderType.ippBorderRepl, 0f);
            // The scratch minimum is disposed here, and only the transmission image is returned,
            // owned by the caller.
            minimum.Dispose();
            // Turns the eroded dark channel into transmission in place.
            for (int y = 0; y < rect.Height; y++)
            {
                float* value = (float*)(void*)transmission.FastGetBuffer(boundsWithBorder.X, boundsWithBorder.Y + y);
                for (int x = 0; x < rect.Width; x++)
                {
                    *value = 1f - weight * *value;
                    value++;
                }
            }
            return transmission;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            IppImage mask;
            float maskAmount;
            // Skips all work and passes pixels straight through only when no dehaze mask is found
            // and the global amount is zero.
            if (!base.TryGetMaskBorder(sourceRect, MaskSemantic.Dehaze, this.radius, out mask, out maskAmount, IppiBorderType.ippBorderRepl, 0f) && this.amount == 0f)
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                return;
            }
            // The input is read with the same border DesiredBorder reports, so erosion and guided
            // filtering have context around sourceRect.
            IppImage image = new IppImage(this.Source, sourceRect, this.radius + 2 * this.refineRadius);
            // Reading Value here can trigger the deferred airlight estimate on first use.
            Color airlightColor = this.airlight.Value;
            float[] airlightValues = new float[]
            {
                (float)airlightColor.R / 255f,
                (float)airlightColor.G / 255f,
                (float)airlightColor.B / 255f
            };
            IppImage transmission = this.GetTransmissionMap(image, airlightValues, this.radius, this.w);
            IppImage gray = IppImage.ColorToGray(image);
            // The grayscale image guides the refinement, and the epsilon is squared first, so
            // 0.001 becomes 1e-6.
            transmission = IppImage.GuidedFilter(gray, transmission, this.refineRadius, this.refineEpsilon * this.refineEpsilon, IppiBorderType.ippBorderRepl, new float[1]);
            gray.Dispose();
            if (mask != null)
            {
                IPP.Dehaze_32f_AC4MR(image, image.Stride, buffer, stride, image.Bounds, airlightValues, transmission, transmission.Stride, this.t0, mask, mask.Stride, this.amount);
            }
            else
            {
                // Without a mask, the global and mask amounts are summed and clamped. For example,
                // 0.7 + 0.5 gives 1.2, which is clamped to 1.
                IPP.Dehaze_32f_AC4R(image, image.Stride, buffer, stride, image.Bounds, airlightValues, transmission, transmission.Stride, this.t0, (this.amount + maskAmount).Clamp(-1f, 1f));
            }
            transmission.Dispose();
            image.Dispose();
        }

        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> list = new List<LocalAdjustment>();
            // A null MaskHelper gives null, which is not false, so no adjustment is reported.
            if (this.MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Dehaze) == false)
            {
                list.Add(new LocalAdjustment
                {
                    Region = sourceRect,
                    Semantics = MaskSemantic.Dehaze
                });
            }
            return list;
        }

        private float amount;

        private int radius;

        private float t0;

        private float w;

        private int refineRadius;

        private float refineEpsilon;

        private Lazy<Color> airlight;
    }

    public class DitheredBitmap : ChainedBitmap
    {
        protected DitheredBitmap()
        {
        }

        public DitheredBitmap(BitmapSource source, double dither) : base(source)
        {
            this.dither = (float)dither;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            // The grain is applied in place to what the base class just wrote. The rect is moved
            // to the origin because the buffer starts at sourceRect's corner.
            IPP.Grain_32f_C4IR(buffer, stride, sourceRect.OffsetTo(0, 0), this.dither);
        }

        private float dither;
    }

    public class TextureCache
    {
        public TextureCache()
        {
            this.textures = new Dictionary<Int32Size, Dictionary<string, IppImage>>();
        }

        /// <summary>
        /// Running byte total of the texture buffers added to the cache, minus those cleared from
        /// large-size buckets.
        /// </summary>
        public int TotalMemory
        {
            get { return totalMemory; }
            set { totalMemory = value; }
        }

        /// <summary>
        /// Returns a Lazy whose factory does all lookup and loading on first Value access. Each
        /// call makes a new Lazy, and a cache hit returns the shared cached IppImage itself.
        /// </summary>
        public Lazy<IppImage> GetTexture(string fileName, Int32Size requestedSize)
        {
            return new Lazy<IppImage>(delegate()
            {
                IppImage cached = null;
                IppImage larger = null;
                Dictionary<Int32Size, Dictionary<string, IppImage>> obj = this.textures;
                lock (obj)
                {
                    Dictionary<string, IppImage> dictionary;
                    if (this.textures.TryGetValue(requestedSize, out dictionary))
                    {
                        dictionary.TryGetValue(fileName, out cached);
                    }
                    Dictionary<string, IppImage> largerDictionary;
                    // Without an exact hit, a cached texture at twice the width and height can be
                    // downscaled instead of decoding the file again.
                    if (cached == null && this.textures.TryGetValue(new Int32Size(requestedSize.Width * 2, requestedSize.Height * 2), out largerDictionary))
                    {
                        largerDictionary.TryGetValue(fileName, out larger);
                    }
                }
                if (cached != null)
                {
                    return cached;
                }
                IppImage texture = null;
                if (larger != null)
                {
                    // The texture keeps the larger image's format, and the resize call assumes
                    // 8-bit three-channel data, matching the Rgb24 textures loaded from files.
                    texture = new IppImage(requestedSize.Width, requestedSize.Height, larger.Format, 0, true, "1");
                    IPP.ResizeLinear_8u_C3R(larger, larger.Size, larger.Stride, texture, new Int32Point(0, 0), texture.Size, texture.Stride);
                }
                else
                {
                    // Loading happens outside the lock, so two Lazy objects for the same file and
                    // size can both decode it.
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        // Only the first frame is used. It is converted to Rgb24 and cubic-resized
                        // only when it differs from the requested format or size.
                        BitmapSource bitmapSource = BitmapDecoder.Create(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0];
                        if (bitmapSource.Format != PixelFormats.Rgb24)
                        {
                            bitmapSource = new IppFormatConvertedBitmap(bitmapSource, PixelFormats.Rgb24);
                        }
                        if (bitmapSource.PixelWidth != requestedSize.Width || bitmapSource.PixelHeight != requestedSize.Height)
                        {
                            bitmapSource = new ResizedBitmap(bitmapSource, requestedSize.Width, requestedSize.Height, IppiInterpolationType.ippCubic);
                        }
                        texture = new IppImage(bitmapSource, bitmapSource.Bounds(), 0);
                    }
                }
                obj = this.textures;
                lock (obj)
                {
                    Dictionary<string, IppImage> sizeDictionary;
                    if (!this.textures.TryGetValue(requestedSize, out sizeDictionary))
                    {
                        sizeDictionary = new Dictionary<string, IppImage>();
                        this.textures.Add(requestedSize, sizeDictionary);
                    }
                    // Sizes above 65536 pixels (512x512 is 262144) keep only the newest texture in
                    // their bucket, and the cleared entries' sizes are taken off TotalMemory.
                    if (requestedSize.Width * requestedSize.Height > 65536)
                    {
                        foreach (KeyValuePair<string, IppImage> keyValuePair in sizeDictionary)
                        {
                            this.TotalMemory -= keyValuePair.Value.BufferSize;
                        }
                        sizeDictionary.Clear();
                        sizeDictionary.Add(fileName, texture);
                    }
                    else if (!sizeDictionary.ContainsKey(fileName))
                    {
                        sizeDictionary.Add(fileName, texture);
                    }
                    this.TotalMemory += texture.BufferSize;
                }
                return texture;
            });
        }

        private int totalMemory;

        private Dictionary<Int32Size, Dictionary<string, IppImage>> textures;
    }
}
