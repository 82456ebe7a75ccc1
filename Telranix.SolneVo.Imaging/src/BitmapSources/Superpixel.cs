/*
 * Holds statistics for one labeled superpixel: a 256-bin histogram, an 11-bin zone histogram, a
 * center, a mean and a squared mean. Callers add these up as sums, and the class then turns them
 * into averages. Normalize divides the sums by PixelCount and Unnormalize multiplies them back, so
 * the two calls must alternate and PixelCount must not change between them.
 */
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class Superpixel
    {
        private Point   center;
        private double  mean;
        private double  sqMean;
        private double  stDev;
        private int     pixelCount;
        private int     label;
        private int     zone;

        public System.Windows.Int32Rect Bounds;
        public double[]                 Hist;
        public int[]                    HistZone;


        public Superpixel(int label)
        {
            Hist        = new double[256];
            HistZone    = new int[11];
            this.label  = label;
        }

        public Point        Center      { get => center;    set => center   = value; }
        public double       Mean        { get => mean;      set => mean     = value; }
        public double       SqMean      { get => sqMean;    set => sqMean   = value; }
        public double       StDev       { get => stDev;     set => stDev    = value; }
        public int          PixelCount  { get => pixelCount;set => pixelCount = value; }
        public int          Label       { get => label;     set => label    = value; }
        public int          Zone        { get => zone;      set => zone     = value; }

        /// <summary>
        /// HistZone, StDev and Zone are left untouched. If PixelCount is zero, every division gives
        /// NaN or infinity. For example, a center sum of (300, 600) over 3 pixels becomes (100,
        /// 200).
        /// </summary>
        public void Normalize()
        {
            for (int k = 0; k < Hist.Length; k++)
                Hist[k] /= PixelCount;

            Center = new Point(Center.X / PixelCount, Center.Y / PixelCount);

            Mean    /= PixelCount;
            SqMean  /= PixelCount;
        }

        public void Unnormalize()
        {
            for (int k = 0; k < Hist.Length; k++)
                Hist[k] *= PixelCount;

            Center = new Point(Center.X * PixelCount, Center.Y * PixelCount);

            Mean    *= PixelCount;
            SqMean  *= PixelCount;
        }
    }
}
