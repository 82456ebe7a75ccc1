namespace Telranix.SolneVo.Imaging
{
    /*****************************************************************************/

    public class dng_matrix_4by4 : dng_matrix
    {

        /// <summary>
        /// Every entry is left at whatever the base 4x4 constructor gives it; nothing here sets the
        /// identity.
        /// </summary>
        public dng_matrix_4by4 ()
            : base (4, 4)
            {
            }

        /// <summary>
        /// Accepts only a 3x3 or a 4x4 matrix. A 3x3 is widened in place to the 4x4 affine form by
        /// adding a zero row and column with 1 in the corner.
        /// </summary>
        public dng_matrix_4by4 (dng_matrix m)

            : base (m)
        
            {
            
            bool is3by3 = (m.Rows == 3 &&
                           m.Cols == 3);
            
            bool is4by4 = (m.Rows == 4 &&
                           m.Cols == 4);
    
            if (!is3by3 && !is4by4)
                {
                
                throw new System.ArgumentException ("not a 3by3 or 4by3 matrix");
                
                }
            
            if (is3by3)
                {
                
                // The dimensions are changed after base(m) has copied the source, so fData must
                // already have room for a fourth row and column or the writes below fail.
                fRows = 4;
                fCols = 4;
                
                fData [0][3] = 0.0;
                fData [1][3] = 0.0;
                fData [2][3] = 0.0;
                
                fData [3][0] = 0.0;
                fData [3][1] = 0.0;
                fData [3][2] = 0.0;
                // The corner 1 keeps the upper-left 3x3 acting as before, so a vector with W = 1
                // keeps its last component through the product.
                fData [3][3] = 1.0;
                
                }
            
            }
            
        public dng_matrix_4by4 (double a00, double a01, double a02, double a03,
                                double a10, double a11, double a12, double a13,
                                double a20, double a21, double a22, double a23,
                                double a30, double a31, double a32, double a33)
                                
            : base (4, 4)
            
            {
                
            fData [0][0] = a00; fData [0][1] = a01; fData [0][2] = a02; fData [0][3] = a03;
            fData [1][0] = a10; fData [1][1] = a11; fData [1][2] = a12; fData [1][3] = a13;
            fData [2][0] = a20; fData [2][1] = a21; fData [2][2] = a22; fData [2][3] = a23;
            fData [3][0] = a30; fData [3][1] = a31; fData [3][2] = a32; fData [3][3] = a33;
            
            }
            
        /// <summary>
        /// Reads the first 16 entries of the array in row-major order, so a[4] lands at row 1,
        /// column 0. An array shorter than 16 throws IndexOutOfRangeException.
        /// </summary>
        public dng_matrix_4by4 (double [] a)
        
            : base (4, 4)
            
            {

            fData [0][0] = a [0]; fData [0][1] = a [1]; fData [0][2] = a [2]; fData [0][3] = a [3];
            fData [1][0] = a [4]; fData [1][1] = a [5]; fData [1][2] = a [6]; fData [1][3] = a [7];
            fData [2][0] = a [8]; fData [2][1] = a [9]; fData [2][2] = a [10]; fData [2][3] = a [11];
            fData [3][0] = a [12]; fData [3][1] = a [13]; fData [3][2] = a [14]; fData [3][3] = a [15];
            
            }
            
        /// <summary>
        /// Only the diagonal is set. The off-diagonal entries keep the values the base constructor
        /// left in them.
        /// </summary>
        public dng_matrix_4by4 (double a00, double a11, double a22, double a33)
        
            : base (4, 4)
            
            {
            
            fData [0][0] = a00;
            fData [1][1] = a11;
            fData [2][2] = a22;
            fData [3][3] = a33;
            
            }

		}
    
    /*****************************************************************************/
    
}
