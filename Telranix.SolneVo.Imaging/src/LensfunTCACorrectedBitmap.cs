using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Colour fringing filter that keeps per-channel scale coefficients for red and blue relative
    /// to green.
    /// </summary>
    public class LensfunTCACorrectedBitmap : ChainedBitmap
    {
        // ReSharper disable once InconsistentNaming
        private float fFX, fFY, fCX, fCY, fBR, fVR, fBB, fCR, fVB, fCB;

        /// <summary>
        /// fx, fy, cx and cy are fractions, scaled like the other filters: fx by the longer side,
        /// cx by width.
        /// </summary>
        public LensfunTCACorrectedBitmap(BitmapSource source, double fx, double fy, double cx, double cy, double br = 0, double vr = 1.000188946723938, double bb = -0d, double cr = 0, double vb = 9999547, double cb = 0)
               : base(source)
        {
            InterpolationType = LensDistortionInterpolationType.Linear;

            var scale = Math.Max(PixelWidth, PixelHeight);
            fFX = (float)fx * scale;
            fFY = (float)fy * scale;
            fCX = (float)cx * PixelWidth;
            fCY = (float)cy * PixelHeight;
            fCB = (float)cb;
            fBR = (float)br;
            fVR = (float)vr;
            fCR = (float)cr;
            fVB = (float)vb;
            fBB = (float)bb;
        }

        /// <summary>
        /// Bilinear sample of the first three channels at (x, y) from a four-float-per-pixel image;
        /// width is the row stride in bytes, so width / 4 is the row length in floats.
        /// </summary>
        private unsafe float[] GetColour(IntPtr image, float x, float y,
                                    int h, int w, int width)
        {
            float[] colour = new float[3];
            // Floor, not a cast, so negative coordinates still round toward the lower pixel.
            int x_mas2 = (int)Math.Floor(x);
            int y_mas2 = (int)Math.Floor(y);
            float arit_x = x - x_mas2;
            float arit_y = y - y_mas2;
            float arit2_x = 1 - arit_x;
            float arit2_y = 1 - arit_y;

            for (int m = 0; m < 3; m++)
            {
                float* aux = (float*)(void*)image;
                //Caso en que el tercero esta afuera en el eje y
                if (y_mas2 == h - 1)
                {
                    //caso en que el tercero esta afuera en el eje x
                    if (x_mas2 == w - 1)
                    {
                        // At the bottom-right pixel no neighbour exists, so the pixel value is
                        // copied without blending.
                        aux = aux + y_mas2 * (width / 4);
                        aux += x_mas2 * 4;
                        colour[m] = *(aux + m);
                    }
                    //caso en que el tercero esta dentro del limite de x y el cuarto no lo esta(esto significa que cae justo soble el limite de y)
                    else
                    {
                        aux = aux + y_mas2 * (width / 4);
                        aux += x_mas2 * 4;
                        float val1 = *(aux + m);
                        aux += 4;
                        float val2 = *(aux + m);
                        colour[m] = arit2_x * val1 + arit_x * val2;
                    }
                }
                //caso el tercero esta dentro del limite de y
                else
                {
                    //el tercero esta fuera del limite x y el cuarto tambien, pero solo afecta a x
                    if (x_mas2 == w - 1)
                    {
                        // On the last column only the pixel below is blended in, weighted by the
                        // vertical fraction.
                        aux = aux + y_mas2 * (width / 4);
                        aux += x_mas2 * 4;
                        float val1 = *(aux + m);
                        aux += width / 4;
                        float val2 = *(aux + m);
                        colour[m] = arit2_y * val1 + arit_y * val2;
                    }
                    //caso ni el cuarto ni el tercero afuera
                    else
                    {
                        aux = aux + y_mas2 * (width / 4);
                        aux += x_mas2 * 4;
                        float val1 = *(aux + m);
                        aux += 4;
                        float val2 = *(aux + m);
                        aux += width / 4 - 4;
                        float val3 = *(aux + m);
                        aux += 4;
                        float val4 = *(aux + m);
                        // Weights sum to 1, e.g. fractions 0.25 and 0.5 give 0.375, 0.125, 0.125
                        // and 0.375.
                        colour[m] = arit2_x * arit2_y * val1 + arit_x * arit2_y * val2 + arit_x * arit_y * val4 + arit2_x * arit_y * val3;
                    }
                }
            }
            return colour;
        }
        public LensDistortionInterpolationType InterpolationType { get; set; }

        public Boolean SmoothEdge { get; set; }

    }
}
