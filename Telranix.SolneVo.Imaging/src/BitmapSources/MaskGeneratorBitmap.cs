/*
 * Gathers, before each pixel copy, the local adjustments that every MaskedBitmapEx in the chain
 * hierarchy reports for the requested area, and asks MaskHelper to cache masks for the union of
 * their regions. The requested area is first grown by the cumulated desired border and clipped to
 * the bitmap bounds. Caching runs before the base copy pulls the pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MaskGeneratorBitmap : ChainedBitmap
    {
        private BitmapSource _luminositySource;
        private int _scale;
        public MaskedBitmapHelper MaskHelper { get; set; }

        protected MaskGeneratorBitmap()
        {
        }

        /// <summary>
        /// scale defaults to 0 and is passed unchanged to every CacheMasks call.
        /// </summary>
        public MaskGeneratorBitmap(BitmapSource source, BitmapSource luminositySource, int scale = 0) : base(source)
        {
            _scale = scale;
            _luminositySource = luminositySource;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            List<MaskedBitmapEx> maskedItems = GetHierarchy().OfType<MaskedBitmapEx>().ToList();
            var maskLocalAdjustments = new List<LocalAdjustment>();
            var cumulatedDesiredBorder = CumulatedDesiredBorder;
            // With a border of 8 on every side, a request at (10,10) sized 100x100 becomes (2,2)
            // sized 116x116, which is then cut to Bounds().
            var desiredRectFinal = sourceRect.Inflate(cumulatedDesiredBorder).Intersect(Bounds());
            var size = Source.Size();
            foreach (var maskedBitmap in maskedItems)
            {
                maskLocalAdjustments.AddRange(maskedBitmap.GetLocalAdjustments(desiredRectFinal));
            }

            // When no adjustment is reported, nothing is cached and MaskHelper is not touched.
            if (maskLocalAdjustments.Count > 0)
            {
                var region = Int32Rect.Empty;
                foreach (var localAdjustment in maskLocalAdjustments)
                {
                    // Union grows region into one rectangle enclosing every adjustment region, so
                    // a single cache call covers them all.
                    region = region.Union(localAdjustment.Region);
                }

                MaskHelper.CacheMasks(region, maskLocalAdjustments, size, _scale);
            }

            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        // Clone the source's current value.
        public new MaskGeneratorBitmap CloneCurrentValue()
        {
            return (MaskGeneratorBitmap)base.CloneCurrentValue();
        }

        // Copy the source's current value.
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast requires sourceBitmap to be a MaskGeneratorBitmap; scale, luminosity source
            // and MaskHelper are assigned to the copy after the base copy.
            MaskGeneratorBitmap luminositySourceBitmapSource = (MaskGeneratorBitmap)sourceBitmap;
            _luminositySource = luminositySourceBitmapSource._luminositySource;
            _scale = luminositySourceBitmapSource._scale;
            MaskHelper = luminositySourceBitmapSource.MaskHelper;
        }

        public new MaskGeneratorBitmap Clone()
        {
            return (MaskGeneratorBitmap)base.Clone();
        }
    }
}
