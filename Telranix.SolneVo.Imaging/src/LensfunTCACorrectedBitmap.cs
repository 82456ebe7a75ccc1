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
        public LensfunTCACorrectedBitmap(BitmapSource source, double fx, double fy, double cx, double cy, double br = 0, double vr = 1.000188946723938, double bb = -0d, double cr = 0, double vb = 0.9999547, double cb = 0)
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
            int floorX = (int)Math.Floor(x);
            int floorY = (int)Math.Floor(y);
            float fracX = x - floorX;
            float fracY = y - floorY;
            float invFracX = 1 - fracX;
            float invFracY = 1 - fracY;

            for (int m = 0; m < 3; m++)
            {
                float* aux = (float*)(void*)image;
                //Caso en que el tercero esta afuera en el eje y
                if (floorY == h - 1)
                {
                    //caso en que el tercero esta afuera en el eje x
                    if (floorX == w - 1)
                    {
                        // At the bottom-right pixel no neighbour exists, so the pixel value is
                        // copied without blending.
                        aux = aux + floorY * (width / 4);
                        aux += floorX * 4;
                        colour[m] = *(aux + m);
                    }
                    //caso en que el tercero esta dentro del limite de x y el cuarto no lo esta(esto significa que cae justo soble el limite de y)
                    else
                    {
                        aux = aux + floorY * (width / 4);
                        aux += floorX * 4;
                        float left = *(aux + m);
                        aux += 4;
                        float right = *(aux + m);
                        colour[m] = invFracX * left + fracX * right;
                    }
                }
                //caso el tercero esta dentro del limite de y
                else
                {
                    //el tercero esta fuera del limite x y el cuarto tambien, pero solo afecta a x
                    if (floorX == w - 1)
                    {
                        // On the last column only the pixel below is blended in, weighted by the
                        // vertical fraction.
                        aux = aux + floorY * (width / 4);
                        aux += floorX * 4;
                        float top = *(aux + m);
                        aux += width / 4;
                        float bottom = *(aux + m);
                        colour[m] = invFracY * top + fracY * bottom;
                    }
                    //caso ni el cuarto ni el tercero afuera
                    else
                    {
                        aux = aux + floorY * (width / 4);
                        aux += floorX * 4;
                        float topLeft = *(aux + m);
                        aux += 4;
                        float topRight = *(aux + m);
                        aux += width / 4 - 4;
                        float bottomLeft = *(aux + m);
                        aux += 4;
                        float bottomRight = *(aux + m);
                        // Weights sum to 1, e.g. fractions 0.25 and 0.5 give 0.375, 0.125, 0.125
                        // and 0.375.
                        colour[m] = invFracX * invFracY * topLeft + fracX * invFracY * topRight + fracX * fracY * bottomRight + invFracX * fracY * bottomLeft;
                    }
                }
            }
            return colour;
        }
        public LensDistortionInterpolationType InterpolationType { get; set; }

        public Boolean SmoothEdge { get; set; }

    }
}
