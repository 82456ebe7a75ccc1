/*
 * Holds a 3 x 3 matrix, optionally with a column of three offsets, and applies it in place to the
 * first three components of a pixel. It can also test itself for identity or print itself in a
 * table-text format. Elements are kept in one row-major array whose length, 9 or 12, records
 * whether offsets are present.
 */
using System;
using System.Windows.Media;

namespace System.Colorimetry
{
    /// <summary>
    /// Manage ICC v2 matrices in RGB profiles
    /// Matrix has 3 (rgbXYZ/xyzRGB) or 4 (XYZPCS) lines
    /// </summary>
    public class IccMatrix
    {
        /// <summary>
        /// Row-major layout: elements 0-2, 3-5 and 6-8 are the rows, and 9-11 are the offsets added
        /// to each row's result when the array has 12 elements.
        /// </summary>
        public float[] m_e;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="useConstants">use column of constant</param>
        public IccMatrix(bool useConstants)
        {
            // Starts as identity with zero offsets, so a new matrix leaves pixels unchanged.
            m_e = new float[(useConstants) ? 12 : 9];
            m_e[0] = m_e[4] = m_e[8] = 1;
            m_e[1] = m_e[2] = m_e[3] = m_e[5] = m_e[6] = m_e[7] = 0;
            if (useConstants)
            {
                m_e[9] = m_e[10] = m_e[11] = 0;
            }
        }
        /// <summary>
        /// Accessor for UseConstants
        /// </summary>
        public bool UseConstants
        {
            get { return (m_e.Length == 12); }
        }

        /// <summary>
        /// Create a matrix description with proper Lut syntax
        /// </summary> 
        /// <returns>Matrix description</returns>
        public string DumpLut(string name)
        {
            System.Text.StringBuilder builder = new();

            builder.AppendLine($"BEGIN_MATRIX {name}");
            if (!UseConstants)
            {
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4}", m_e[0], m_e[1], m_e[2]));
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4}", m_e[3], m_e[4], m_e[5]));
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4}", m_e[6], m_e[7], m_e[8]));
            }
            else
            {
                // Prints each offset as a fourth column after its row; values use four decimals
                // and the current culture's number format.
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4} {3:F4}", m_e[0], m_e[1], m_e[2], m_e[9]));
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4} {3:F4}", m_e[3], m_e[4], m_e[5], m_e[10]));
                builder.AppendLine(string.Format("{0:F4} {1:F4} {2:F4} {3:F4}", m_e[6], m_e[7], m_e[8], m_e[11]));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Determine if the matrix has no effect
        /// </summary>
        public bool IsIdentity()
        {
            // Offsets and off-diagonal terms must be exactly zero, while diagonal terms are tested
            // with IsOne.
            if (UseConstants)
            {
                if (Math.Abs(m_e[9]) > 0 || Math.Abs(m_e[10]) > 0 || Math.Abs(m_e[11]) > 0) return false;
            }
            if (m_e[0].IsOne() == false ||
                m_e[4].IsOne() == false ||
                m_e[8].IsOne() == false) return false;
            if (Math.Abs(m_e[1]) > 0 || Math.Abs(m_e[2]) > 0 || Math.Abs(m_e[3]) > 0 || Math.Abs(m_e[5]) > 0 ||
                Math.Abs(m_e[6]) > 0 || Math.Abs(m_e[7]) > 0) return false;
            return true;
        }
        /// <summary>
        /// Apply matrix to the pixel
        /// </summary>
        /// <param name="Pixel">Pixel to remap</param>
        public void Apply(float[] Pixel)
        {
            float r = Pixel[0];
            float g = Pixel[1];
            float b = Pixel[2];

            // Reads all three inputs before writing, so each output row uses the original values.
            // For example, identity with offsets of 0.1 turns (0.2, 0.3, 0.4) into (0.3, 0.4,
            // 0.5). The pixel needs at least three elements, and any beyond the third are
            // untouched.
            float _r = (m_e[0] * r + m_e[1] * g + m_e[2] * b);
            float _g = (m_e[3] * r + m_e[4] * g + m_e[5] * b);
            float _b = (m_e[6] * r + m_e[7] * g + m_e[8] * b);
            if (UseConstants)
            {
                _r += m_e[9];
                _g += m_e[10];
                _b += m_e[11];
            }

            Pixel[0] = _r;
            Pixel[1] = _g;
            Pixel[2] = _b;
        }
    }
}
