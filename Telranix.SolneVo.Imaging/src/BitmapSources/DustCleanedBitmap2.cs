/*
 * Holds a source bitmap and the dust models whose radius is greater than 1, and builds a
 * single-channel float alpha mask for each model. A model with one point gets one brush drawn over
 * the whole mask. A stroke gets a brush of the enlarged diameter stamped at each of its points,
 * shifted into mask coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DustCleanedBitmap2 : ChainedBitmap
    {
        private List<DustModel> _dusts;

        protected DustCleanedBitmap2()
        {

        }

        public DustCleanedBitmap2(BitmapSource source, IEnumerable<DustModel> dusts)
            : base(source)
        {
            // Models with Radius of 1 or less are dropped; the filtered models are copied into a
            // private list when the object is built.
            _dusts = new List<DustModel>(dusts.Where(d => d.Radius > 1));
        }

        /// <summary>
        /// For strokes, each point is moved by the model's Offset into the mask's coordinates and
        /// the kernel is centred on it: ActualRadius 3.3 gives kernelSize 7, so a point at x 10
        /// stamps from Math.Round(6.5), which is 6. The caller owns the returned mask.
        /// </summary>
        private IppImage CreateAlphaMask(DustModel dustModel, Int32Rect rect, Int32Size size, bool isRefresh = false)
        {
            var alphaMask = new IppImage(size.Width, size.Height, IppFormat.ippFormat_32f_C1, isRGB: true, tag: "1");
            if (dustModel.IsIsolatedPoint)
            {
                SSE.CreateBrush_32f_C1R(alphaMask, alphaMask.Stride, alphaMask.Size,
                    (float)dustModel.Radius * 2, (float)dustModel.Feather);
            }
            else
            {
                var kernelSize = (int)Math.Ceiling(dustModel.ActualRadius * 2);
                var brush = new IppImage(kernelSize, kernelSize, IppFormat.ippFormat_32f_C1, isRGB: true, tag: "1");
                SSE.CreateBrush_32f_C1R(brush, brush.Stride, brush.Size,
                    (float)dustModel.Radius * 2, (float)dustModel.Feather);
                for (int i = 0; i < dustModel.Points.Length; i++)
                {
                    var pos = dustModel.Points[i];
                    pos.X += dustModel.Offset.X;
                    pos.Y += dustModel.Offset.Y;
                    int dstX = (int)Math.Round(pos.X - kernelSize / 2.0f);
                    int dstY = (int)Math.Round(pos.Y - kernelSize / 2.0f);
                    SSE.PaintBrush_32f_C1IR(brush, brush.Stride, alphaMask.GetBuffer(dstX, dstY), alphaMask.Stride, brush.Size, 1f, 1f);
                }
                brush.Dispose();
            }
            return alphaMask;
        }
    }
}
