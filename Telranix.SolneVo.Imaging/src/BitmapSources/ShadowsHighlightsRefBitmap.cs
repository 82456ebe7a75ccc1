/*
 * Adjusts shadows and highlights in each tile, guided by a separate luminosity image. After the
 * base copy, the matching rectangle of the luminosity image is turned into a map with the shadow
 * and highlight amounts. That map then indexes a 2D lookup table, exposureAdjustmentLut from
 * LutExposureBitmap, applied in place to the four-channel buffer. Both temporary images are
 * disposed within the call.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using static Telranix.SolneVo.Imaging.BitmapSources.LutExposureBitmap;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ShadowsHighlightsRefBitmap : ChainedBitmap
    {
        /// <summary>
        /// The luminosity mask is read with the same sourceRect as the source, so it must share the
        /// source's pixel coordinates and size.
        /// </summary>
        public ShadowsHighlightsRefBitmap(BitmapSource source, BitmapSource luminosityMask, double shadows, double highlights)
          : base(source)
        {
            _shadows = (float) shadows;
            _highlights = (float) highlights;
            _luma = luminosityMask;
        }


        float _shadows;
        float _highlights;
        BitmapSource _luma;
        int _radius = 1;
        double _epsilon = 0.01;
        double _power = 2;
        bool _type2;


        public int Radius { get => _radius; set => _radius = value; }
        public double Epsilon { get => _epsilon; set => _epsilon = value; }
        public double Power { get => _power; set => _power = value; }
        public bool Type2 { get => _type2; set => _type2 = value; }

        /// <summary>
        /// Type2 asks for a margin of twice the radius; for example, Radius 3 gives 6.
        /// </summary>
        public override int DesiredBorder => Type2 ? Radius * 2 : 0;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Only the requested rectangle of the mask is converted, so the map matches the tile.
            var ippLum = IppImage.Create(_luma, sourceRect);
            // The map has the same size and format as the luminance tile, which keeps map and
            // buffer pixels aligned.
            var ippMap = new IppImage(ippLum.Width, ippLum.Height, ippLum.Format);
            // No per-pixel masks are given for either amount (zero pointer, zero stride), and
            // Power is passed as a float alongside fixed values.
            IPP.CreateMapShadowsHighlights_32f_C1R(ippMap, ippMap.Stride, ippMap.Bounds, ippLum, ippLum.Stride,
                _shadows, IntPtr.Zero, 0, _highlights, IntPtr.Zero, 0, 3, 1.3333334f, (float)Power);
            // The luminance tile is only needed to build the map, so it is released before the
            // table pass.
            ippLum.Dispose();

            // The map bounds are the tile size. The table size passed is width and
            // height minus one, which gives the index range.
            IPP.LUT2D_32f_C4IR(buffer, stride, ippMap.Bounds, ippMap, ippMap.Stride, exposureAdjustmentLut.Buffer,
                new Int32Size(exposureAdjustmentLut.Width - 1, exposureAdjustmentLut.Height - 1), exposureAdjustmentLut.Stride, 5, 0.1f);
            // The map is released only after the table pass has read it.
            ippMap.Dispose();

        }
    }
}
