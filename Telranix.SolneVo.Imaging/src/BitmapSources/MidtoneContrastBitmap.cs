/*
 * Holds a contrast amount as a float on a chained bitmap and offers an overlay blend of two
 * values.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MidtoneContrastBitmap : ChainedBitmap
    {
        public MidtoneContrastBitmap(BitmapSource source, double contrast)
          : base(source)
        {
            _contrast = (float) contrast;
        }


        float _contrast;

        /// <summary>
        /// Overlay blend: with a = 0.25 and b = 0.5 the result is 2 * 0.25 * 0.5 = 0.25, and with a
        /// = 0.75 it is 1 - 2 * 0.25 * 0.5 = 0.75.
        /// </summary>
        public float Overlay(float a, float b) => a >= 0.5f ? 1f - 2 * (1 - a) * (1 - b) : 2 * a * b;
    }
}
