/*
 * A bitmap stage for a ChainedBitmap pipeline that hands every pixel request unchanged to the base
 * CopyPixelsCore. Clone and CloneCurrentValue wrap the base Freezable copies and cast the result
 * back to this type. CopyCore runs the base copy before anything specific to this type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LocalAdjustmentsBitmap : ChainedBitmap
    {
        #region ctor

        protected LocalAdjustmentsBitmap()
        {
        }
        public LocalAdjustmentsBitmap(BitmapSource source) : base(source)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        #endregion

        public void AddGraduatedFilter(Point startPoint, Point endPoint, double midPoint, GraduatedFilterType type, bool invert, Dictionary<MaskSemantic, object> adjustments)
        {
        }

        public void AddRadialFilter()
        {
        }
        public void AddPaintFilter()
        {
        }

        #region Freezable

        /// <summary>
        /// The new keyword hides the base Clone so callers get a LocalAdjustmentsBitmap without
        /// casting, and the cast throws InvalidCastException if the base returns any other type.
        /// </summary>
        public new LocalAdjustmentsBitmap Clone()
        {
            return (LocalAdjustmentsBitmap)base.Clone();
        }

        public new LocalAdjustmentsBitmap CloneCurrentValue()
        {
            return (LocalAdjustmentsBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var source = (LocalAdjustmentsBitmap)sourceBitmap;
        }

        #endregion

    }
}
