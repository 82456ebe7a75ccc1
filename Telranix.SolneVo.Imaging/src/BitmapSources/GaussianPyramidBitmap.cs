/*
 * Holds the level layout of a pyramid over a source bitmap, along with a kernel and a downscale
 * rate. The constructor precomputes each level's pixel size and scale factor by dividing the
 * previous level by the rate, and the level accessors read these lists by index. Pixel copying
 * reads straight from the chained source, and only for level 0.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class GaussianPyramidBitmap : ChainedBitmap
    {
        double m_rate;
        List<double> m_factors;
        List<Int32Size> m_sizes;
        float[] m_gaussianKernel;

        public GaussianPyramidBitmap(BitmapSource source, float[] kernel, double rate = 2d)
            : base(source)
        {
            m_gaussianKernel = kernel;
            m_rate = rate;

            m_sizes = new List<Int32Size>();
            m_factors = new List<double>();

            // Level 0 is the full source size with factor 1.
            m_sizes.Add(new Int32Size(source.PixelWidth, source.PixelHeight));
            m_factors.Add(1d);
            // MaxLevel reads the last index of the size list, so each pass divides the level just
            // added and rounds up; for example, 5x4 at rate 2 gives ceil(2.5) x ceil(2) = 3x2.
            while (m_rate.LessThanOrClose(m_sizes[MaxLevel].Width) && m_rate.LessThanOrClose(m_sizes[MaxLevel].Height))
            {
                m_sizes.Add(new Int32Size((int)Math.Ceiling(m_sizes[MaxLevel].Width / m_rate), (int)Math.Ceiling(m_sizes[MaxLevel].Height / m_rate)));
                m_factors.Add(m_factors[MaxLevel] / m_rate);
            }
        }

        public int LevelCount
        {
            get { return m_sizes.Count; }
        }

        public int MaxLevel
        {
            get { return m_sizes.Count - 1; }
        }

        private double GetFactor(int level)
        {
            return m_factors[level];
        }

        public Int32Size SizeAtLevel(int level)
        {
            return m_sizes[level];
        }

        public void CopyPixels(int level, Int32Rect sourceRect, IntPtr buffer, int stride)
        {
            if (level == 0)
            {
                CopyPixelsCore(sourceRect, buffer, Int32.MaxValue, stride);
            }
        }
    }
}
