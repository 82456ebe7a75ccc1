/*
 * Resamples a source bitmap to a fixed pixel size, given directly or as per-axis scale factors.
 * CoerceInterpolationType downgrades the requested interpolation when the sizes match or the
 * source is too small for it. CopyPixelsInner applies that choice and asks IPP for the source
 * region a destination region needs. It picks the IPP variant from the format's bytes per channel.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    public partial class ResizedBitmap : ChainedBitmap
    {
        private int _newWidth;
        private int _newHeight;
        private IppiInterpolationType _interpolationType = IppiInterpolationType.ippLinear;

        private double _valueC = 1.0 / 3.0;
        private double _valueB = 1.0 / 3.0;
        /// <summary>
        /// Besides being passed to IPP, the lobe count sets the smallest source side
        /// CoerceInterpolationType accepts for Lanczos: 4 pixels for up to 2 lobes, 6 otherwise.
        /// </summary>
        private uint _numLobes = 3;

        private int _maxBufferSize = Int32.MaxValue;
        private int _maxDegreeOfParallelism = 1;

        public ResizedBitmap(BitmapSource source, int newWidth, int newHeight, IppiInterpolationType interpolation = IppiInterpolationType.ippSuper)
            : base(source)
        {
            _newWidth = newWidth;
            _newHeight = newHeight;
            this.InterpolationType = interpolation;
        }

        public ResizedBitmap(BitmapSource source, Int32Size newSize, IppiInterpolationType interpolation = IppiInterpolationType.ippSuper)
            : base(source)
        {
            _newWidth = newSize.Width;
            _newHeight = newSize.Height;
            this.InterpolationType = interpolation;
        }

        /// <summary>
        /// A uniform scale delegates to the per-axis constructor. At 0.5, a 101-pixel side becomes
        /// Math.Round(50.5) = 50, since .NET rounds halves to even. At 0.001, a 500-pixel side
        /// gives 1, not 0.
        /// </summary>
        public ResizedBitmap(BitmapSource source, double scale, IppiInterpolationType interpolation = IppiInterpolationType.ippSuper)
            : this(source, scale, scale, interpolation)
        { }

        /// <summary>
        /// Scales each side by its own factor, rounding to whole pixels and keeping at least one.
        /// </summary>
        public ResizedBitmap(BitmapSource source, double scaleX, double scaleY, IppiInterpolationType interpolation = IppiInterpolationType.ippSuper)
            : this(source, System.Math.Max(1, (int)System.Math.Round(source.PixelWidth * scaleX)), System.Math.Max(1, (int)System.Math.Round(source.PixelHeight * scaleY)), interpolation)
        { }

        public IppiInterpolationType InterpolationType
        {
            get { return _interpolationType; }
            set { _interpolationType = value; }
        }

        public double ValueC
        {
            get { return _valueC; }
            set { _valueC = value; }
        }

        public double ValueB
        {
            get { return _valueB; }
            set { _valueB = value; }
        }

        public uint NumLobes
        {
            get { return _numLobes; }
            set { _numLobes = value; }
        }

        public override int PixelWidth
        {
            get { return _newWidth; }
        }

        public override int PixelHeight
        {
            get { return _newHeight; }
        }

        public int MaxBufferSize
        {
            get { return _maxBufferSize; }
            set { _maxBufferSize = value; }
        }

        public IppiInterpolationType CoerceInterpolationType(IppiInterpolationType interpolationType, Int32Size srcSize)
        {
            // Equal sizes need no resampling, so nearest neighbour is returned whatever was
            // requested.
            if (srcSize.Width == this.PixelWidth && srcSize.Height == this.PixelHeight)
                return IppiInterpolationType.ippNearest;

            int minSize = Math.Min(srcSize.Width, srcSize.Height);
            bool good2 = minSize >= 2;
            bool good4 = minSize >= 4;
            bool good6 = minSize >= 6;
            // Enlarging either axis counts as upscaling. Here super-sampling is replaced by
            // linear, and the listed filters fall back to nearest when the source's smaller side
            // is under 2 pixels.
            if (this.PixelWidth > srcSize.Width || this.PixelHeight > srcSize.Height)
            {
                // With a smaller side under 2, ippSuper falls through to the switch and ends up as
                // nearest.
                if (interpolationType == IppiInterpolationType.ippSuper)
                {
                    if (good2)
                        return IppiInterpolationType.ippLinear;
                }

                switch (interpolationType)
                {
                    case IppiInterpolationType.ippLinear:
                    case IppiInterpolationType.ippCubic:
                    case IppiInterpolationType.ippSuper:
                        return good2 ? interpolationType : IppiInterpolationType.ippNearest;

                    case IppiInterpolationType.ippLanczos:
                        // For example, a 3x10 source with 3 lobes fails the 6-pixel test and is
                        // upscaled with linear instead.
                        if (this.NumLobes <= 2)
                        {
                            if (!good4)
                                return good2 ? IppiInterpolationType.ippLinear : IppiInterpolationType.ippNearest;
                        }
                        else if (!good6)
                        {
                            return good2 ? IppiInterpolationType.ippLinear : IppiInterpolationType.ippNearest;
                        }

                        return interpolationType;

                    default:
                        return interpolationType;
                }
            }
            else
            {
                // When shrinking, sources that are too small fall back to super-sampling rather
                // than nearest. For example, a source only 1 pixel high asked for cubic gets
                // ippSuper.
                switch (interpolationType)
                {
                    case IppiInterpolationType.ippLinear:
                    case IppiInterpolationType.ippCubic:
                        return good2 ? interpolationType : IppiInterpolationType.ippSuper;

                    case IppiInterpolationType.ippLanczos:
                        if (this.NumLobes <= 2)
                        {
                            if (!good4)
                                return IppiInterpolationType.ippSuper;
                        }
                        else if (!good6)
                        {
                            return IppiInterpolationType.ippSuper;
                        }

                        return interpolationType;

                    default:
                        return interpolationType;
                }
            }
        }

        public int MaxDegreeOfParallelism
        {
            get { return _maxDegreeOfParallelism; }
            set { _maxDegreeOfParallelism = value; }
        }

        private IppStatus CopyPixelsInner(Int32Size srcSize, Int32Size destSize, Int32Rect destRoi, IppiInterpolationType interpolationType, out Int32Rect srcRoi, out Int32Thickness dstBorder, out IppiInterpolationType usedInterpolationType, uint numLobes = 0, uint periods = 3)
        {
            // Bytes per channel select the IPP variant: 1 for 8-bit, 2 for 16-bit, and anything
            // else is treated as 32-bit float.
            int bps = this.Format.BytesPerChannel();
            // The coerced InterpolationType, not the requested one, is what IPP receives, and it
            // is reported back through usedInterpolationType.
            usedInterpolationType = this.CoerceInterpolationType(this.InterpolationType, srcSize);

            if (bps == 1)
            {
                // IPP fills srcRoi and dstBorder with the source area and destination border that
                // belong to destRoi. Its status goes back to the caller as is.
                return IPP.ResizeGetSrcRoi_8u(srcSize, destSize, destRoi, usedInterpolationType, out srcRoi, out dstBorder, 0, NumLobes);
            }
            else if (bps == 2)
            {
                return IPP.ResizeGetSrcRoi_16u(srcSize, destSize, destRoi, usedInterpolationType, out srcRoi, out dstBorder, 0, NumLobes);
            }
            else
            {
                return IPP.ResizeGetSrcRoi_32f(srcSize, destSize, destRoi, usedInterpolationType, out srcRoi, out dstBorder, 0, NumLobes);
            }
        }
    }
}
