/*
 * A masked bitmap stage that lets the base class fill the buffer and, when a hue/saturation map is
 * supplied, recolours those pixels in place. The buffer goes to HSV, the map is applied, and the
 * buffer returns to RGB. Two per-pixel float planes written during the map step then drive
 * saturation and brightness adjustments. Without a map the pixels pass through unchanged.
 * GetLocalAdjustments reports which of the saturation and brightness mask semantics differ from
 * identity over a region.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class HSLBitmap : MaskedBitmapEx
    {
        private dng_1d_table hueTable; 
        private dng_1d_table satTable; 
        private dng_1d_table lumTable;
        private dng_hue_sat_map HSLMap;

        /// <summary>
        /// Constructor for attached properties.
        /// </summary>
        protected HSLBitmap() {}

        public HSLBitmap(BitmapSource source, dng_1d_table hueTable, dng_1d_table satTable, dng_1d_table lumTable, dng_hue_sat_map map = null)
            : base(source)
          {
            this.HSLMap = map;
            // initialize some state
            this.hueTable = hueTable;
            this.satTable = satTable;
            this.lumTable = lumTable;
        }

        #region - Functions

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // IPP calls here take a rect relative to the buffer's origin, so the rect keeps its
            // size but moves to (0,0). For example, (40,20,100,50) becomes (0,0,100,50).
            Int32Rect imageRect = sourceRect.OffsetTo(0, 0);
            if (HSLMap != null)
            {
                // Both planes hold one float per pixel of the region and are disposed right after
                // their last use.
                IppImage hsv = new IppImage(imageRect.Width, imageRect.Height, IppFormat.ippFormat_32f_C1);
                IppImage hsl = new IppImage(imageRect.Width, imageRect.Height, IppFormat.ippFormat_32f_C1);

                // The order matters: the map works on HSV data, and the saturation and brightness
                // steps run on the RGB buffer after it is converted back.
                IPP.RGBToHSV_32f_AC4IR(buffer, stride, imageRect);
                HSLMap.Apply_32f_C4R_HSV_H1(buffer, stride, hsv, hsv.Stride, hsl, hsl.Stride, imageRect);
                IPP.HSVToRGB_32f_AC4IR(buffer, stride, imageRect);
                IPP.AdjustSaturation_32f_AC4IR(buffer, stride, imageRect, hsv, hsv.Stride);
                hsv.Dispose();
                
                IPP.AdjustBrightness_32f_C4IR(buffer, stride, imageRect, hsl, hsl.Stride);
                hsl.Dispose();
            }

         }

        /// <summary>
        /// Returns at most two entries, one for each semantic whose mask is not identity over
        /// sourceRect. The list is empty when there is no MaskHelper.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> responses = new List<LocalAdjustment>();

            if (this.MaskHelper != null)
            {
                MaskSemantic[] semantics = new[] { MaskSemantic.Saturation, MaskSemantic.Brightness };
                foreach (var semantic in semantics)
                {
                    if (!this.MaskHelper.IsIdentity(sourceRect, semantic))
                    {
                        responses.Add(new LocalAdjustment
                        {
                            Region = sourceRect,
                            Semantics = semantic
                        });
                    }
                }
            }

            return responses;
        }

        #endregion - Functions
    }
}
