/*
 * Maps points through a 2D motion model stored as a float parameter array, and samples single
 * channels of a float image with bicubic interpolation. PointTransform picks the model from the
 * array length. CubicSampleChannel clamps a 4x4 neighbourhood with Wrap, reads it, and hands it to
 * BiCubicInterpolate, which runs CubicInterpolate down each column and then across the four
 * results.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ProjectedBitmap : ChainedBitmap
    {
        float[] m_projection;

        public ProjectedBitmap(BitmapSource source, float[] p)
            : base(source)
        {
            m_projection = p;
        }

        unsafe private void PointTransform(float x, float y, ref float dstX, ref float dstY)
        {
            // The parameter count selects the model, so a case matches only when the array length
            // equals that enum value; any other length falls to the translation branch, which
            // reads entries 0 and 1.
            switch ((ProjectionTransform)m_projection.Length)
            {
                case ProjectionTransform.Translation:
                default:
                    dstX = x + m_projection[0];
                    dstY = y + m_projection[1];
                    break;
                case ProjectionTransform.Euclidian:
                    // Entry 2 is a rotation angle in radians, as Math.Cos and Math.Sin expect;
                    // entries 0 and 1 translate.
                    dstX = (float)Math.Cos(m_projection[2]) * x - (float)Math.Sin(m_projection[2]) * y + m_projection[0];
                    dstY = (float)Math.Sin(m_projection[2]) * x + (float)Math.Cos(m_projection[2]) * y + m_projection[1];
                    break;
                case ProjectionTransform.Similarity:
                    // Entry 2 is the scale minus one and entry 3 is the rotation term, so all-zero
                    // parameters give the identity.
                    dstX = (float)((1 + m_projection[2]) * x - m_projection[3] * y + m_projection[0]);
                    dstY = (float)(m_projection[3] * x + (1 + m_projection[2]) * y + m_projection[1]);
                    break;
                case ProjectionTransform.Affinity:
                    // The diagonal is stored as offsets from 1 in entries 2 and 5, and the
                    // off-diagonal terms in entries 3 and 4.
                    dstX = (float)((1 + m_projection[2]) * x + m_projection[3] * y + m_projection[0]);
                    dstY = (float)(m_projection[4] * x + (1 + m_projection[5]) * y + m_projection[1]);
                    break;
                case ProjectionTransform.Homography:
                    // This model uses a different layout: translation sits in entries 2 and 5, and
                    // the perspective terms in 6 and 7; a zero denominator gives infinite or NaN
                    // coordinates under float division.
                    float den = (float)(m_projection[6] * x + m_projection[7] * y + 1);
                    dstX = (float)(((1 + m_projection[0]) * x + m_projection[1] * y + m_projection[2]) / den);
                    dstY = (float)((m_projection[3] * x + (1 + m_projection[4]) * y + m_projection[5]) / den);
                    break;
            }
        }

        private int Wrap(int pos, int max)
        {
            // Clamps the position to 0..max-1; for example, -3 becomes 0 and max+5 becomes max-1.
            if (pos < 0)
            {
                pos = 0;
            }
            else if (pos >= max)
            {
                pos = max - 1;
            }

            return pos;
        }

        private float CubicInterpolate(float[] p, float x)
        {

            // Cubic that passes through p[1] at x = 0 and p[2] at x = 1, with p[0] and p[3] as
            // outer neighbours; for p = {0,0,1,1} and x = 0.5 it returns 0.5.
            return p[1] + 0.5f * x * (p[2] - p[0] + x * (2f * p[0] - 5f * p[1] + 4f * p[2] - p[3] + x * (3f * (p[1] - p[2]) + p[3] - p[0])));
        }

        private float BiCubicInterpolate(float[][] p, float x, float y)
        {
            float[] arr = new float[4];
            // Each p[i] holds one column of four samples taken at increasing y; these are
            // interpolated along y first, and the four results along x.
            arr[0] = CubicInterpolate(p[0], y);
            arr[1] = CubicInterpolate(p[1], y);
            arr[2] = CubicInterpolate(p[2], y);
            arr[3] = CubicInterpolate(p[3], y);
            return CubicInterpolate(arr, x);
        }

        unsafe private float CubicSampleChannel(IppImage image, float x, float y, int width, int height, int blank, int channel)
        {
            // For a negative coordinate the neighbourhood is taken in the negative direction, and
            // the fractional offset passed on below is flipped by the same sign.
            int dx = x < 0 ? -1 : 1;
            int dy = y < 0 ? -1 : 1;
            int x0 = Wrap((int)x, width);
            int y0 = Wrap((int)y, height);

            int p0x = Wrap((int)x - dx, width);
            int p0y = Wrap((int)y - dy, height);
            int p2x = Wrap((int)x + dx, width);
            int p2y = Wrap((int)y + dy, height);
            int p3x = Wrap((int)x + 2 * dx, width);
            int p3y = Wrap((int)y + 2 * dy, height);

            // Adding channel * 4 bytes to the address from FastGetBuffer and reading a float means
            // channels are laid out as consecutive 32-bit floats.
            float pt00 = *((float*)(image.FastGetBuffer(p0x, p0y) + (channel * 4)));
            float pt01 = *((float*)(image.FastGetBuffer(x0, p0y) + (channel * 4)));
            float pt02 = *((float*)(image.FastGetBuffer(p2x, p0y) + (channel * 4)));
            float pt03 = *((float*)(image.FastGetBuffer(p3x, p0y) + (channel * 4)));

            float pt10 = *((float*)(image.FastGetBuffer(p0x, y0) + (channel * 4)));
            float pt11 = *((float*)(image.FastGetBuffer(x0, y0) + (channel * 4)));
            float pt12 = *((float*)(image.FastGetBuffer(p2x, y0) + (channel * 4)));
            float pt13 = *((float*)(image.FastGetBuffer(p3x, y0) + (channel * 4)));

            float pt20 = *((float*)(image.FastGetBuffer(p0x, p2y) + (channel * 4)));
            float pt21 = *((float*)(image.FastGetBuffer(x0, p2y) + (channel * 4)));
            float pt22 = *((float*)(image.FastGetBuffer(p2x, p2y) + (channel * 4)));
            float pt23 = *((float*)(image.FastGetBuffer(p3x, p2y) + (channel * 4)));

            float pt30 = *((float*)(image.FastGetBuffer(p0x, p3y) + (channel * 4)));
            float pt31 = *((float*)(image.FastGetBuffer(x0, p3y) + (channel * 4)));
            float pt32 = *((float*)(image.FastGetBuffer(p2x, p3y) + (channel * 4)));
            float pt33 = *((float*)(image.FastGetBuffer(p3x, p3y) + (channel * 4)));

            // Worked offsets: x = 2.3 gives x0 = 2 and weight 0.3; x = -0.5 truncates to 0 with dx
            // = -1, giving weight 0.5.
            return BiCubicInterpolate(new float[4][] { new float[] { pt00, pt10, pt20, pt30 }, new float[] { pt01, pt11, pt21, pt31 }, new float[] { pt02, pt12, pt22, pt32 }, new float[] { pt03, pt13, pt23, pt33 } }, dx * (x - x0), dy * (y - y0));
        }
    }

}
