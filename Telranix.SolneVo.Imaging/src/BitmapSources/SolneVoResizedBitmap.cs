/*
 * Presents the source bitmap at a scaled size. The constructor rounds the target size up and
 * derives the real per-axis scale from the rounded size. On each copy, the requested output rect
 * is mapped back to source coordinates and the matching source region is read. A resize filter
 * built from the current Flatness, FractalNoise and Sharpness values produces the output pixels.
 * Output is written only for Rgba128Float. Clones copy size, scale and filter settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Primitives;
using Telranix.SolneVo.Imaging.Filters.ResizeFiltering;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SolneVoResizedBitmap : ChainedBitmap
    {
        private int m_X;
        private int m_Y;
        private float m_ScaleX;
        private float m_ScaleY;
        private float m_Flatness;
        private float m_FractalNoise;
        private float m_Sharpness;

        public SolneVoResizedBitmap(BitmapSource source, double scalingFactor, float flatness = 0.65f, float fractalNoise = 0.006f, float sharpness = 0.65f)
            : base(source)
          {
            // Rounding up keeps a dimension from reaching zero for any positive scaling factor.
            // For example, width 1001 at factor 0.5 gives ceil(500.5) = 501.
            m_X = (int)Math.Ceiling(source.PixelWidth * scalingFactor);
            m_Y = (int)Math.Ceiling(source.PixelHeight * scalingFactor);
            // The scale is recomputed from the rounded size so the output edges fall exactly on
            // the source edges. With the example above, 501/1001 ≈ 0.5005, while a height of 750
            // gives 375/750 = 0.5.
            m_ScaleX = (float)m_X / source.PixelWidth;
            m_ScaleY = (float)m_Y / source.PixelHeight;
            this.Flatness = flatness;
            this.FractalNoise = fractalNoise;
            this.Sharpness = sharpness;
        }

        public float Flatness { get => m_Flatness; set => m_Flatness = value; }

        public float FractalNoise { get => m_FractalNoise; set => m_FractalNoise = value; }

        public float Sharpness { get => m_Sharpness; set => m_Sharpness = value; }

        /// <summary>
        /// Reports the scaled size instead of the source's.
        /// </summary>
        public override int PixelWidth => m_X;

        public override int PixelHeight => m_Y;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // For any other format the method returns without writing, and the buffer keeps
            // whatever it held.
            if (Format != PixelFormats.Rgba128Float)
                return;

            int factor = 9;

            Rect localRect = sourceRect.AsRect();
            // Dividing by the scale maps output coordinates to source coordinates. For example, at
            // scale 0.5 the output rect (10,10,50,50) covers source (20,20,100,100).
            localRect.Scale(1.0 / m_ScaleX, 1.0 / m_ScaleY);

            // scaled scale
            Int32Rect rectScale = localRect.AsInt32RectRoundOut();

            // bitmapdata for scaling
            Telranix.SolneVo.Imaging.Primitives.BitmapData bitmapData = Telranix.SolneVo.Imaging.Primitives.BitmapData.CreateFromBitmapSource(Source, rectScale, factor);

            // A new filter is built on every copy, so property changes take effect on the next
            // copy.
            SolneVoResizeFilter filter = new SolneVoResizeFilter(Flatness, FractalNoise, Sharpness);
            bitmapData = filter.Resize(bitmapData, sourceRect, m_ScaleX, m_ScaleY);
            bitmapData.CopyTo(buffer, bufferSize, stride);
        }

        #region - Overrides

        public new SolneVoResizedBitmap Clone()
        {
            return (SolneVoResizedBitmap)base.Clone();
        }

        public new SolneVoResizedBitmap CloneCurrentValue()
        {
            return (SolneVoResizedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The filter settings, size and scale fields must be copied so clones resize identically.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            SolneVoResizedBitmap source = (SolneVoResizedBitmap)sourceBitmap;

            m_X = source.m_X;
            m_Y = source.m_Y;
            m_ScaleX = source.m_ScaleX;
            m_ScaleY = source.m_ScaleY;
            this.Flatness = source.Flatness;
            this.FractalNoise = source.FractalNoise;
            this.Sharpness = source.Sharpness;
        }
        #endregion
    }
}
