/*
 * Stores a float kernel and a multiplier over a chained source. When pixels are requested in
 * Gray32Float, it hands the work to copyPixelsCore32F. The kernel array is held by reference from
 * construction on, and copies made through CopyCore share it with the original.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class ConvolvedBitmap : ChainedBitmap
    {
        #region Constructors

        protected ConvolvedBitmap()
        { }

        /// <summary>
        /// The kernel array is not copied, so later changes the caller makes to it are seen by this
        /// bitmap. The multiplier defaults to 1.
        /// </summary>
        public ConvolvedBitmap(BitmapSource source, float[] kernel, float multiplier = 1.0f)
            : base(source)
        {
            //	Prepare			
            _kernel     = kernel;
                _multiplier     = multiplier;
        }
        #endregion

        #region M:CopyPixels(Int32Rect,IntPtr,Int32,Int32)

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The Gray32Float format is the only one that reaches copyPixelsCore32F. It receives
            // the rect, buffer and stride, but not bufferSize.
            if (Format == PixelFormats.Gray32Float)
            {
                copyPixelsCore32F(sourceRect, buffer, stride);
            }
        }
        #endregion

        #region M:Clone2

        public new ConvolvedBitmap Clone()
        {
            return (ConvolvedBitmap)base.Clone();
        }

        #endregion

        #region M:CloneCurrentValue2

        public new ConvolvedBitmap CloneCurrentValue()
        {
            return (ConvolvedBitmap)base.CloneCurrentValue();
        }

        #endregion

        #region M:CopyCore(CustomBitmap,Boolean,Boolean)

        /// <summary>
        /// Only the kernel array reference is shared with the source, so both instances use the
        /// same array; the multiplier is copied by value.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // Throws InvalidCastException if sourceBitmap is not a ConvolvedBitmap.
            var s = (ConvolvedBitmap)sourceBitmap;

            _kernel = s._kernel;
            _multiplier = s._multiplier;
        }

        #endregion	

        #region F:_kernel

        private float[] _kernel;

        #endregion

        #region F:_multiplier

        private float _multiplier;

        #endregion
    }
}
