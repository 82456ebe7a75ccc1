/*
 * Builds 4 by 4 matrices on top of dng_matrix in four ways: empty, from sixteen values in
 * row-major order, from four diagonal entries, or by copying an existing matrix. A 3 by 3 source
 * is widened in place after the base copy by adding a zero fourth column and a fourth row of 0, 0,
 * 0, 1. Any source size other than 3 by 3 or 4 by 4 is rejected.
 */
namespace Telranix.SolneVo.Imaging
{
    /*****************************************************************************/

    public class dng_matrix_4by4 : dng_matrix
    {

        public dng_matrix_4by4 ()
            : base (4, 4)
            {
            }

        /// <summary>
        /// Copies m through the base constructor first and only then checks its shape, so the check
        /// reads the source's dimensions.
        /// </summary>
        public dng_matrix_4by4 (dng_matrix m)

            : base (m)
        
            {
            
            bool is3by3 = (m.Rows == 3 &&
                           m.Cols == 3);
            
            bool is4by4 = (m.Rows == 4 &&
                           m.Cols == 4);
    
            // Any other size, such as 3 by 4, throws ArgumentException; a 4 by 4 source is kept
            // exactly as copied.
            if (!is3by3 && !is4by4)
                {
                
                throw new System.ArgumentException ("not a 3by3 or 4by3 matrix");
                
                }
            
            if (is3by3)
                {
                
                // The dimensions are changed after base(m) has copied the source, so mData must
                // already have room for a fourth row and column or the writes below fail.
                mRows = 4;
                mCols = 4;
                
                // Zero the new fourth column of the three original rows, then make the new fourth
                // row 0, 0, 0, 1. Multiplying by [x, y, z, 1] then gives the 3 by 3 product in the
                // first three entries and 1 in the last.
                mData [0][3] = 0.0;
                mData [1][3] = 0.0;
                mData [2][3] = 0.0;
                
                mData [3][0] = 0.0;
                mData [3][1] = 0.0;
                mData [3][2] = 0.0;
                mData [3][3] = 1.0;
                
                }
            
            }
            
        /// <summary>
        /// Each argument aRC goes to row R, column C.
        /// </summary>
        public dng_matrix_4by4 (double a00, double a01, double a02, double a03,
                                double a10, double a11, double a12, double a13,
                                double a20, double a21, double a22, double a23,
                                double a30, double a31, double a32, double a33)
                                
            : base (4, 4)
            
            {
                
            mData [0][0] = a00; mData [0][1] = a01; mData [0][2] = a02; mData [0][3] = a03;
            mData [1][0] = a10; mData [1][1] = a11; mData [1][2] = a12; mData [1][3] = a13;
            mData [2][0] = a20; mData [2][1] = a21; mData [2][2] = a22; mData [2][3] = a23;
            mData [3][0] = a30; mData [3][1] = a31; mData [3][2] = a32; mData [3][3] = a33;
            
            }
            
        public dng_matrix_4by4 (double [] a)
        
            : base (4, 4)
            
            {

            // Reads a in row-major order, entry a[4 * row + col], so a[6] goes to row 1, column 2.
            // An array shorter than sixteen throws IndexOutOfRangeException partway through
            // filling, and entries past a[15] are ignored.
            mData [0][0] = a [0]; mData [0][1] = a [1]; mData [0][2] = a [2]; mData [0][3] = a [3];
            mData [1][0] = a [4]; mData [1][1] = a [5]; mData [1][2] = a [6]; mData [1][3] = a [7];
            mData [2][0] = a [8]; mData [2][1] = a [9]; mData [2][2] = a [10]; mData [2][3] = a [11];
            mData [3][0] = a [12]; mData [3][1] = a [13]; mData [3][2] = a [14]; mData [3][3] = a [15];
            
            }
            
        public dng_matrix_4by4 (double a00, double a11, double a22, double a33)
        
            : base (4, 4)
            
            {
            
            // Sets only the four diagonal entries; every other entry keeps whatever base(4, 4) put
            // there.
            mData [0][0] = a00;
            mData [1][1] = a11;
            mData [2][2] = a22;
            mData [3][3] = a33;
            
            }

		}
    
    /*****************************************************************************/
    
}
