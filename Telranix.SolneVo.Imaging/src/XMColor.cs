/*
 * Defines mutable value structs holding float matrices, a float point and an int thickness. The
 * matrix structs are filled either from a ColorMatrix, with each member cast to float, or from a
 * flat row-major float array. The array stride differs by type: four values per row for the 4x4
 * form, and three for the 3x3 and 4x3 forms. The 4x3 and 3x3 forms keep only part of a
 * ColorMatrix, dropping the fourth column and, for 3x3, the offsets as well.
 */
using System.Windows.Media;
namespace Telranix.SolneVo.Imaging
{
    public struct XMMatrix4x4F
    {
        /// <summary>
        /// Copies all sixteen members, with the fourth row held as OffsetX, OffsetY, OffsetZ and
        /// M44.
        /// </summary>
        public XMMatrix4x4F(ColorMatrix cm)
        {
            this.M11 = (float)cm.M11;
            this.M12 = (float)cm.M12;
            this.M13 = (float)cm.M13;
            this.M14 = (float)cm.M14;
            this.M21 = (float)cm.M21;
            this.M22 = (float)cm.M22;
            this.M23 = (float)cm.M23;
            this.M24 = (float)cm.M24;
            this.M31 = (float)cm.M31;
            this.M32 = (float)cm.M32;
            this.M33 = (float)cm.M33;
            this.M34 = (float)cm.M34;
            this.OffsetX = (float)cm.OffsetX;
            this.OffsetY = (float)cm.OffsetY;
            this.OffsetZ = (float)cm.OffsetZ;
            this.M44 = (float)cm.M44;
        }

        /// <summary>
        /// Needs at least sixteen values, read four per row; extra values are ignored, and fewer
        /// throw IndexOutOfRangeException. For example, [1,0,0,0, 0,1,0,0, 0,0,1,0, 5,6,7,1] gives
        /// OffsetX 5, OffsetY 6, OffsetZ 7 and M44 1.
        /// </summary>
        public XMMatrix4x4F(float[] rowMajorValues)
        {
            this.M11 = rowMajorValues[0];
            this.M12 = rowMajorValues[1];
            this.M13 = rowMajorValues[2];
            this.M14 = rowMajorValues[3];

            this.M21 = rowMajorValues[4];
            this.M22 = rowMajorValues[5];
            this.M23 = rowMajorValues[6];
            this.M24 = rowMajorValues[7];

            this.M31 = rowMajorValues[8];
            this.M32 = rowMajorValues[9];
            this.M33 = rowMajorValues[10];
            this.M34 = rowMajorValues[11];

            this.OffsetX = rowMajorValues[12];
            this.OffsetY = rowMajorValues[13];
            this.OffsetZ = rowMajorValues[14];
            this.M44 = rowMajorValues[15];
        }

        /// <summary>
        /// Fields are declared in row-major order, so under the default sequential layout they lie
        /// in memory in the same order the array constructor reads them.
        /// </summary>
        public float M11;
        public float M12;
        public float M13;
        public float M14;
        public float M21;
        public float M22;
        public float M23;
        public float M24;
        public float M31;
        public float M32;
        public float M33;
        public float M34;
        public float OffsetX;
        public float OffsetY;
        public float OffsetZ;
        public float M44;
    };

    public struct XMMatrix3x3F
    {
        /// <summary>
        /// Takes only the upper-left 3x3 block; the fourth column, the offsets and M44 are not
        /// copied.
        /// </summary>
        public XMMatrix3x3F(ColorMatrix cm)
        {
            this.M11 = (float)cm.M11;
            this.M12 = (float)cm.M12;
            this.M13 = (float)cm.M13;
            this.M21 = (float)cm.M21;
            this.M22 = (float)cm.M22;
            this.M23 = (float)cm.M23;
            this.M31 = (float)cm.M31;
            this.M32 = (float)cm.M32;
            this.M33 = (float)cm.M33;
        }

        /// <summary>
        /// Reads the first nine values, three per row, unlike the four-per-row stride of
        /// XMMatrix4x4F.
        /// </summary>
        public XMMatrix3x3F(float[] rowMajorValues)
        {
            this.M11 = rowMajorValues[0];
            this.M12 = rowMajorValues[1];
            this.M13 = rowMajorValues[2];

            this.M21 = rowMajorValues[3];
            this.M22 = rowMajorValues[4];
            this.M23 = rowMajorValues[5];

            this.M31 = rowMajorValues[6];
            this.M32 = rowMajorValues[7];
            this.M33 = rowMajorValues[8];
        }

        public float M11;
        public float M12;
        public float M13;
        public float M21;
        public float M22;
        public float M23;
        public float M31;
        public float M32;
        public float M33;
    };


    public struct XMMatrix4x3F
    {
        /// <summary>
        /// Keeps the 3x3 block plus the offsets, dropping M14, M24, M34 and M44.
        /// </summary>
        public XMMatrix4x3F(ColorMatrix cm)
        {
            this.M11 = (float)cm.M11;
            this.M12 = (float)cm.M12;
            this.M13 = (float)cm.M13;
            this.M21 = (float)cm.M21;
            this.M22 = (float)cm.M22;
            this.M23 = (float)cm.M23;
            this.M31 = (float)cm.M31;
            this.M32 = (float)cm.M32;
            this.M33 = (float)cm.M33;
            this.OffsetX = (float)cm.OffsetX;
            this.OffsetY = (float)cm.OffsetY;
            this.OffsetZ = (float)cm.OffsetZ;
        }

        public XMMatrix4x3F(float[] rowMajorValues)
        {
            this.M11 = rowMajorValues[0];
            this.M12 = rowMajorValues[1];
            this.M13 = rowMajorValues[2];

            this.M21 = rowMajorValues[3];
            this.M22 = rowMajorValues[4];
            this.M23 = rowMajorValues[5];

            this.M31 = rowMajorValues[6];
            this.M32 = rowMajorValues[7];
            this.M33 = rowMajorValues[8];

            // Offsets come from indices 9 to 11 only when more than nine values are given, so any
            // such array needs at least twelve. For example, twelve values ending 5,6,7 give
            // offsets 5, 6 and 7, while exactly nine values give zero offsets.
            if (rowMajorValues.Length > 9)
            {
                this.OffsetX = rowMajorValues[9];
                this.OffsetY = rowMajorValues[10];
                this.OffsetZ = rowMajorValues[11];
            }
            else
            {
                this.OffsetX = 0.0f;
                this.OffsetY = 0.0f;
                this.OffsetZ = 0.0f;
            }
        }

        public float M11;
        public float M12;
        public float M13;
        public float M21;
        public float M22;
        public float M23;
        public float M31;
        public float M32;
        public float M33;
        public float OffsetX;
        public float OffsetY;
        public float OffsetZ;
    };

    public struct XMPointF
    {
        public XMPointF(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// The Point's coordinates are cast to float.
        /// </summary>
        public XMPointF(System.Windows.Point p)
        {
            this.X = (float)p.X;
            this.Y = (float)p.Y;
        }

        public float X;
        public float Y;
    };



    public struct XMThickness
    {
        /// <summary>
        /// Values are stored in the same left, top, right, bottom order as the arguments.
        /// </summary>
        public XMThickness(int left, int top, int right, int bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    };
}
