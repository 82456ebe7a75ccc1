using Telranix.SolneVo.Core;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// general matrix class (currently supports positive matrices of 1x1 to 4x4) -
    /// all entries are doubles
    /// </summary>
    public class dng_matrix : IFormattable
    {
        #region Data

        internal int mRows;
        internal int mCols;
        internal double[][] mData;

        #endregion

        #region Constructors

        /// <summary>
        /// constructs a matrix with all elements equal 0
        /// </summary>   
        public dng_matrix()
        {
            // Storage is always 4x4 and zeroed, whatever the logical size, so fixed-index
            // accessors such as M44 and ToFloat4x4 never go out of range. This matrix starts at
            // 0x0 and is empty.
            mData = new double[4][];
            mData[0] = new double[4];
            mData[1] = new double[4];
            mData[2] = new double[4];
            mData[3] = new double[4];
        }

        /// <summary>
        /// constructs a matrix with specified size
        /// </summary>
        /// <param name="rows">row count</param> 
        /// <param name="cols">column count</param>        
        public dng_matrix(int rows, int cols)
        {
            // Sizes outside 1 to 4 would exceed the fixed 4x4 storage.
            if (rows < 1 || rows > 4 || cols < 1 || cols > 4)
                throw new ArgumentOutOfRangeException();

            mRows = rows;
            mCols = cols;

            mData = new double[4][];
            mData[0] = new double[4];
            mData[1] = new double[4];
            mData[2] = new double[4];
            mData[3] = new double[4];

            for (int row = 0; row < mRows; row++)
            {
                for (int col = 0; col < mCols; col++)
                    mData[row][col] = 0.0;
            }
        }

        public dng_matrix(dng_matrix m)
        {
            mRows = m.mRows;
            mCols = m.mCols;

            mData = new double[4][];
            mData[0] = new double[4];
            mData[1] = new double[4];
            mData[2] = new double[4];
            mData[3] = new double[4];

            // Only the logical entries are copied; entries outside the source size start at zero
            // in the copy.
            for (int row = 0; row < mRows; row++)
            {
                for (int col = 0; col < mCols; col++)
                    mData[row][col] = m.mData[row][col];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// clear (reset) the size of the matrix
        /// </summary>        
        public void Clear()
        {
            // Only the size is reset; stored entries remain in storage.
            mRows = 0;
            mCols = 0;
        }

        /// <summary>
        /// sets matrix to identity (square matrix with 1 on diagonal and 0 everywhere else) 
        /// </summary>
        /// <param name="count">matrix size</param>
        public void SetIdentity(int count)
        {
            // Every entry of the count x count block is written. count must be at most 4.
            mRows = count;
            mCols = count;

            for (int j = 0; j < count; j++)
            {
                for (int k = 0; k < count; k++)
                    mData[j][k] = (j == k) ? 1.0 : 0.0;
            }
        }

        /// <summary>
        /// calculates transform from pixel white point to common connection space
        /// </summary>       
        /// <param name="refWhite">reference pixel white point</param>
        /// <param name="refWhiteRGB">destination pixel white point</param>       
        /// <param name="method">adaptation method</param>
        public static dng_matrix CreateChromaticAdaptation(dng_vector_3 refWhite,
                                                           dng_vector_3 refWhiteRGB,
                                                           AdaptationMethod method)
        {
            if (method == AdaptationMethod.Bradford)
            {
                // Both white points are mapped into the cone space of the chosen transform, and
                // the result is InvBradford · D · Bradford with D holding the per-channel ratios
                // destination / source. A zero source cone component yields an infinite or NaN
                // entry rather than an exception.
                dng_vector sourceCone = dng_vector.Multiply(dng_matrices.Bradford, refWhite);
                dng_vector destCone = dng_vector.Multiply(dng_matrices.Bradford, refWhiteRGB);

                dng_matrix_3by3 temp = new dng_matrix_3by3(destCone.X / sourceCone.X, 0.0, 0.0, 0.0, destCone.Y / sourceCone.Y, 0.0, 0.0, 0.0, destCone.Z / sourceCone.Z);

                return Multiply(Multiply(dng_matrices.InvBradford, temp), dng_matrices.Bradford);
            }
            else if (method == AdaptationMethod.VonKries)
            {
                dng_vector sourceCone = dng_vector.Multiply(dng_matrices.VonKries, refWhite);
                dng_vector destCone = dng_vector.Multiply(dng_matrices.VonKries, refWhiteRGB);

                dng_matrix_3by3 temp = new dng_matrix_3by3(destCone.X / sourceCone.X, 0.0, 0.0, 0.0, destCone.Y / sourceCone.Y, 0.0, 0.0, 0.0, destCone.Z / sourceCone.Z);

                return Multiply(Multiply(dng_matrices.InvVonKries, temp), dng_matrices.VonKries);
            }
            else
            {
                // Any other method scales the white point components directly. Example: refWhite
                // (2, 1, 0.5) and refWhiteRGB (1, 1, 1) give the diagonal 0.5, 1, 2.
                return new dng_matrix_3by3(refWhiteRGB.X / refWhite.X, 0.0, 0.0,
                                           0.0, refWhiteRGB.Y / refWhite.Y, 0.0,
                                           0.0, 0.0, refWhiteRGB.Z / refWhite.Z);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns number of rows
        /// </summary>
        public int Rows
        {
            get { return mRows; }
        }

        /// <summary>
        /// Returns number of columns
        /// </summary>
        public int Cols
        {
            get { return mCols; }
        }

        /// <summary>
        /// Indexer returns the array for a specific row
        /// </summary>
        /// <param name="row">row index</param>
        /// <returns></returns>
        public double[] this[int row]
        {
            // Returns the stored row array itself, of length 4 rather than Cols, so writes through
            // it change this matrix.
            get { return mData[row]; }
        }

        /// <summary>
        /// Compares two matrices for equal size and exactly equal entries.
        /// </summary>
        /// <param name="matrix1">The first instance to compare.</param>
        /// <param name="m">The second instance to compare.</param>
        /// <returns></returns>
        public static bool Equals(dng_matrix matrix1, dng_matrix m)
        {
            // Either argument being null throws here; only the object overload checks for null.
            if (matrix1.Rows != m.Rows || matrix1.Cols != m.Cols)
                return false;

            for (int row = 0; row < matrix1.Rows; row++)
            {
                for (int col = 0; col < matrix1.Cols; col++)
                {
                    // Exact comparison: a matrix containing NaN is never equal to itself, while
                    // 0.0 and -0.0 compare equal.
                    if (matrix1.mData[row][col] != m.mData[row][col])
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Equals - compares this matrix with passed object for equal size
        /// and exactly equal entries.
        /// </summary>
        /// <param name="o">Object to be compared.</param>
        /// <returns></returns>
        public override bool Equals(object o)
        {
            if (o == null || !(o is dng_matrix))
            {
                return false;
            }

            dng_matrix m = (dng_matrix)o;
            return Equals(this, m);
        }

        /// <summary>
        /// Equals implementation.
        /// </summary>
        /// <param name="value">Matrix to be compared.</param>
        /// <returns>false if the matrix to compare has a different size
        /// or different entries, true otherwise.</returns>
        public bool Equals(dng_matrix value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// Returns a hash code combined from all entries of the matrix.
        /// </summary>
        /// <returns>int - hash code</returns>
        public override int GetHashCode()
        {
            int hash = 0;

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                    hash = hash ^ this.mData[row][col].GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Returns true is matrix is empty
        /// </summary>
        public bool IsEmpty
        {
            get { return mRows == 0 || mCols == 0; }
        }

        /// <summary>
        /// Returns true is matrix is not empty
        /// </summary>
        public bool NotEmpty
        {
            get { return !IsEmpty; }
        }

        /// <summary>
        /// return true if matrix is diagonal matrix
        /// </summary>
        /// <returns></returns>
        public bool IsDiagonal()
        {
            // Only non-empty square matrices qualify, so IsIdentity inherits both conditions.
            if (IsEmpty) return false;
            if (this.Rows != this.Cols) return false;

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    if (row != col && this.mData[row][col] != 0) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// return true if matrix is identity matrix
        /// </summary>
        /// <returns></returns>
        public bool IsIdentity()
        {
            if (IsDiagonal())
            {
                for (int row = 0; row < Rows; row++)
                {
                    if (this.mData[row][row] != 1) return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// return the maximum entry of the matrix, 0.0 if empty
        /// </summary>
        /// <returns></returns>
        public double MaxEntry()
        {
            if (IsEmpty) return 0;

            // Starting from the first entry instead of zero keeps all-negative or all-positive
            // matrices correct; the empty check above guarantees that entry is in range.
            double maxValue = this.mData[0][0];

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                    maxValue = Math.Max(maxValue, this.mData[row][col]);
            }

            return maxValue;
        }

        /// <summary>
        /// return the minimum entry of the matrix, 0.0 if empty
        /// </summary>
        /// <returns></returns>
        public double MinEntry()
        {
            if (IsEmpty) return 0;

            double minValue = this.mData[0][0];

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                    minValue = Math.Min(minValue, this.mData[row][col]);
            }

            return minValue;
        }

        /// <summary>
        /// multiplies all matrix entries by factor
        /// </summary>
        /// <param name="factor">multiplicative scaling factor</param>
        public void Scale(double factor)
        {
            // Only entries inside the logical size are scaled; the rest of the 4x4 storage is
            // unchanged.
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                    this.mData[row][col] *= factor;
            }
        }

        /// <summary>
        /// rounds all matrix entries to nearest (factor)'th of an integer
        /// </summary>
        /// <param name="factor"></param>
        public void Round(double factor)
        {
            // factor is the number of steps per unit: 10000 turns 0.123456 into 0.1235. A factor
            // of 0 makes invFactor infinite and every entry NaN. Math.Round sends midpoints to the
            // even neighbour, so 0.25 with factor 10 becomes 0.2.
            double invFactor = 1.0 / factor;

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                    this.mData[row][col] = Math.Round(this.mData[row][col] * factor) * invFactor;
            }
        }

        /// <summary>
        /// rounds all matrix entries to nearest (factor)'th of an integer.
        /// Rounding errors are carried over to the next entry of the same row
        /// </summary>
        /// <param name="factor"></param>
        public void SafeRound(double factor)
        {
            double invFactor = 1.0 / factor;

            for (int row = 0; row < Rows; row++)
            {
                // The carried error restarts at zero for each row, so corrections never cross
                // rows.
                double error = 0.0;

                for (int col = 0; col < Cols; col++)
                {
                    this.mData[row][col] += error;
                    // Each entry absorbs the previous entry's rounding error, keeping the row sum
                    // within one step of the original. Example with factor 10 and a row 0.14,
                    // 0.14, 0.14: results 0.1, 0.2, 0.1 (sum 0.4), where Round gives 0.3.
                    double r = Math.Round(this.mData[row][col] * factor) * invFactor;
                    error = this.mData[row][col] - r;
                    this.mData[row][col] = r;
                }
            }
        }

        /// <summary>
        /// checks for approximate equality of all entries
        /// </summary>
        /// <param name="m">matrix</param>
        /// <param name="slop">tolerance</param>
        public bool AlmostEqual(dng_matrix m, double slop = 1.0E-8)
        {
            if (Rows != m.Rows || Cols != m.Cols) return false;

            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    // Differences equal to slop still count as equal.
                    if (Math.Abs(this.mData[row][col] - m[row][col]) > slop)
                        return false;
                }
            }

            return true;
        }

        public bool AlmostIdentity(double slop = 1.0E-8)
        {
            // A fresh matrix is all zeros, so SetIdentity yields an exact identity here. A
            // non-square matrix never matches; a 0x0 matrix does, although IsIdentity returns
            // false for it.
            dng_matrix temp = new dng_matrix();

            temp.SetIdentity(this.Rows);

            return AlmostEqual(temp, slop);
        }

        ///<summary>
        ///A property to get and set element (1,1) of the matrix.
        ///</summary>
        public double M11
        {
            get { return mData[0][0]; }
            set { mData[0][0] = value; }
        }

        /// <summary> 
        /// A property to get and set element (1,2) of the matrix.
        /// </summary>
        public double M12
        {
            get { return mData[0][1]; }
            set { mData[0][1] = value; }
        }

        ///<summary>
        ///A property to get and set element (1,3) of the matrix.
        ///</summary>
        public double M13
        {
            get { return mData[0][2]; }
            set { mData[0][2] = value; }
        }

        ///<summary>
        ///A property to get and set element (1,4) of the matrix.
        ///</summary>
        public double M14
        {
            get { return mData[0][3]; }
            set { mData[0][3] = value; }
        }

        ///<summary>
        ///A property to get and set element (2,1) of the matrix.
        ///</summary>
        public double M21
        {
            get { return mData[1][0]; }
            set { mData[1][0] = value; }
        }

        ///<summary>
        ///A property to get and set element (2,2) of the matrix.
        ///</summary>
        public double M22
        {
            get { return mData[1][1]; }
            set { mData[1][1] = value; }
        }

        ///<summary>
        ///A property to get and set element (2,3) of the matrix.
        ///</summary>
        public double M23
        {
            get { return mData[1][2]; }
            set { mData[1][2] = value; }
        }

        ///<summary>
        ///A property to get and set element (2,4) of the matrix.
        ///</summary>
        public double M24
        {
            get { return mData[1][3]; }
            set { mData[1][3] = value; }
        }

        ///<summary>
        ///A property to get and set element (3,1) of the matrix.
        ///</summary>
        public double M31
        {
            get { return mData[2][0]; }
            set { mData[2][0] = value; }
        }

        ///<summary>
        ///A property to get and set element (3,2) of the matrix.
        ///</summary>
        public double M32
        {
            get { return mData[2][1]; }
            set { mData[2][1] = value; }
        }

        ///<summary>
        ///A property to get and set element (3,3) of the matrix.
        ///</summary>
        public double M33
        {
            get { return mData[2][2]; }
            set { mData[2][2] = value; }
        }

        ///<summary>
        ///A property to get and set element (3,4) of the matrix.
        ///</summary>
        public double M34
        {
            get { return mData[2][3]; }
            set { mData[2][3] = value; }
        }

        ///<summary>
        ///A property to get and set element (4,1) of the matrix.
        ///</summary>
        public double M41
        {
            get { return mData[3][0]; }
            set { mData[3][0] = value; }
        }

        ///<summary>
        ///A property to get and set element (4,2) of the matrix.
        ///</summary>
        public double M42
        {
            get { return mData[3][1]; }
            set { mData[3][1] = value; }
        }

        ///<summary>
        ///A property to get and set element (4,3) of the matrix.
        ///</summary>
        public double M43
        {
            get { return mData[3][2]; }
            set { mData[3][2] = value; }
        }

        ///<summary>
        ///A property to get and set element (4,4) of the matrix.
        ///</summary>
        public double M44
        {
            get { return mData[3][3]; }
            set { mData[3][3] = value; }
        }

        /// <summary>
        /// Copy the contents to a 1D array in row major order.
        /// </summary>
        /// <returns></returns>
        public double[] ToRowMajorArray()
        {
            double[] values = new double[Rows * Cols];

            int index = 0;
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                    values[index++] = this[r][c];
            }

            return values;
        }

        /// <summary>
        /// Copy the contents to a 1D array in column major order.
        /// </summary>
        /// <returns></returns>
        public double[] ToColumnMajorArray()
        {
            double[] values = new double[Rows * Cols];

            int index = 0;
            for (int c = 0; c < Cols; c++)
            {
                for (int r = 0; r < Rows; r++)
                    values[index++] = this[r][c];
            }

            return values;
        }

        /// <summary>
        /// Copy the contents to a 1D array of 32-bit floats in row major order.
        /// </summary>
        /// <returns></returns>
        public float[] ToRowMajorArray32()
        {
            float[] values = new float[Rows * Cols];

            int index = 0;
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                    values[index++] = (float)this[r][c];
            }

            return values;
        }

        /// <summary>
        /// Copy the contents to a 1D array of 32-bit floats in column major order.
        /// </summary>
        /// <returns></returns>
        public float[] ToColumnMajorArray32()
        {
            float[] values = new float[Rows * Cols];

            int index = 0;
            for (int c = 0; c < Cols; c++)
            {
                for (int r = 0; r < Rows; r++)
                    values[index++] = (float)this[r][c];
            }

            return values;
        }

        /// <summary>
        /// Converts the first 3x3 portion of the matrix to a float array.
        /// </summary>
        /// <returns></returns>
        public float[] ToFloat3x3()
        {
            // Reads the top-left 3x3 block of storage whatever the logical size, in row-major
            // order.
            return new float[]
            {
                (float)mData[0][0],  (float)mData[0][1],  (float)mData[0][2],
                (float)mData[1][0],  (float)mData[1][1],  (float)mData[1][2],
                (float)mData[2][0],  (float)mData[2][1],  (float)mData[2][2]
            };
        }

        /// <summary>
        /// Converts the first 3x4 portion of the matrix to an IPP-compatible row-major float array.
        /// </summary>
        /// <returns></returns>
        public float[] ToFloat3x4()
        {
            // Row-major, twelve values; the fourth column is read from storage even for 3-column
            // matrices, where it stays zero unless set.
            return new float[]
            {
                (float)mData[0][0],  (float)mData[0][1],  (float)mData[0][2],  (float)mData[0][3],
                (float)mData[1][0],  (float)mData[1][1],  (float)mData[1][2],  (float)mData[1][3],
                (float)mData[2][0],  (float)mData[2][1],  (float)mData[2][2],  (float)mData[2][3]
            };
        }

        /// <summary>
        /// Converts the first 3x4 portion of the matrix to an IPP-compatible column-major float array.
        /// </summary>
        /// <returns></returns>
        public float[] ToIpp32f_3x4()
        {
            // Column-major over four rows: each group of four is one column, read from rows 0 to 3
            // whatever the logical size.
            return new float[]
            {
                (float)mData[0][0],  (float)mData[1][0],  (float)mData[2][0],  (float)mData[3][0],
                (float)mData[0][1],  (float)mData[1][1],  (float)mData[2][1],  (float)mData[3][1],
                (float)mData[0][2],  (float)mData[1][2],  (float)mData[2][2],  (float)mData[3][2]
            };
        }

        /// <summary>
        /// Converts the first 4x4 portion of the matrix to a float array.
        /// </summary>
        /// <returns></returns>
        public float[] ToFloat4x4()
        {
            return new float[]
            {
                (float)mData[0][0],  (float)mData[0][1],  (float)mData[0][2],  (float)mData[0][3],
                (float)mData[1][0],  (float)mData[1][1],  (float)mData[1][2],  (float)mData[1][3],
                (float)mData[2][0],  (float)mData[2][1],  (float)mData[2][2],  (float)mData[2][3],
                (float)mData[3][0],  (float)mData[3][1],  (float)mData[3][2],  (float)mData[3][3]
            };
        }

        /// <summary>
        ///  Converts a string representation of 9, 12 or 16 numbers to a matrix.
        /// </summary>
        /// <param name="source">A string that contains the matrix entries to be converted.</param>
        public static dng_matrix Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            var tokenizer = new TokenizerHelper(source, formatProvider);

            var CaptureXYZandColorBalancingInformation = new System.Collections.Generic.List<double>();

            while (tokenizer.NextToken())
            {
                CaptureXYZandColorBalancingInformation.Add(Convert.ToDouble(tokenizer.GetCurrentToken(), formatProvider));
            }
            // Any count other than 9, 12 or 16 returns this 0x0 matrix, which IsEmpty reports as
            // empty. Twelve numbers fill four rows of three.
            dng_matrix result = new dng_matrix();
            if (CaptureXYZandColorBalancingInformation.Count == 9)
                result = new dng_matrix_3by3(CaptureXYZandColorBalancingInformation.ToArray());
            else if (CaptureXYZandColorBalancingInformation.Count == 12)
                result = new dng_matrix_4by3(CaptureXYZandColorBalancingInformation.ToArray());
            else if (CaptureXYZandColorBalancingInformation.Count == 16)
                result = new dng_matrix_4by4(CaptureXYZandColorBalancingInformation.ToArray());

            return result;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns a string representation of this object.  This is identical
        /// to ToString(CultureInfo.CurrentCulture)
        /// </summary>      
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of this object, using the given
        /// IFormatProvider.  This is identical to
        /// ToString("G", provider)
        /// </summary>
        /// <param name="provider">IFormatProvider</param>        
        public string ToString(IFormatProvider provider)
        {
            return ToString(null, provider);
        }

        /// <summary>
        /// Returns a string representation of this object, using the given
        /// format and IFormatProvider
        /// </summary>
        /// <param name="format">numeric format string.</param>
        /// <param name="provider">IFormatProvider.</param>        
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ToString(format, provider);
        }

        /// <summary>
        /// Returns a string representation of this object, using the given
        /// format and IFormatProvider
        /// </summary>
        /// <param name="format">numeric format string.</param>
        /// <param name="provider">IFormatProvider.</param>
        /// <returns>Returns "Identity", "Empty" or the entries in row order,
        /// joined by the numeric list separator.</returns>        
        internal string ToString(string format, IFormatProvider provider)
        {
            // An identity matrix of any size prints as "Identity" without its size; this check
            // precedes the empty check, but IsIdentity is false for an empty matrix anyway.
            if (IsIdentity())
                return "Identity";

            if (IsEmpty)
                return "Empty";

            var listSeparator = new System.Collections.Generic.List<double>();

            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                    listSeparator.Add(this[r][c]);
            }

            char separator = TokenizerHelper.GetNumericListSeparator(provider);

            // With a null format and provider, double.ToString uses the general format of the
            // current culture.
            return string.Join(separator.ToString(), listSeparator.Select(v => v.ToString(format, provider)));
        }

        #endregion

        #region Operators

        /// <summary>
        /// Multiply - returns the result of multiplying two matrices together.
        /// </summary>
        /// <param name="trans1">The first matrix to multiply.</param>
        /// <param name="trans2">The second matrix to multiply.</param>        
        public static dng_matrix operator *(dng_matrix trans1, dng_matrix trans2)
        {
            return Multiply(trans1, trans2);
        }

        /// <summary>
        /// Multiply - multiplies the first matrix passed in against the second matrix passed in and
        /// returns a new matrix that is the result.
        /// </summary>
        /// <param name="matrix1">The first matrix to multiply.</param>
        /// <param name="matrix2">The second matrix to multiply.</param>                
        public static dng_matrix Multiply(dng_matrix matrix1, dng_matrix matrix2)
        {
            // Inner dimensions must match; the product has matrix1.Rows rows and matrix2.Cols
            // columns, both within 1 to 4 because the inputs are.
            if (matrix1.Cols != matrix2.Rows)
                throw new ArgumentException("Cannot multiply matrix");

            dng_matrix dst = new dng_matrix(matrix1.Rows, matrix2.Cols);

            for (int r = 0; r < dst.Rows; r++)
            {
                for (int c = 0; c < dst.Cols; c++)
                {
                    dst[r][c] = 0.0;

                    for (int k = 0; k < matrix1.Cols; k++)
                    {
                        double v1 = matrix1[r][k];
                        double v2 = matrix2[k][c];

                        dst[r][c] += v1 * v2;
                    }
                }
            }

            return dst;
        }

        /// <summary>
        /// Add - returns the result of adding two matrices together.
        /// </summary>
        /// <param name="trans1">The first matrix to add.</param>
        /// <param name="trans2">The second matrix to add.</param>        
        public static dng_matrix operator +(dng_matrix trans1, dng_matrix trans2)
        {
            return Add(trans1, trans2);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="A">The first matrix to add.</param>
        /// <param name="B">The second matrix to add.</param>        
        public static dng_matrix Add(dng_matrix A, dng_matrix B)
        {
            if (A.Cols != B.Cols || A.Rows != B.Rows)
                throw new ArgumentException("Cannot add matrix");

            // Starts from a copy of A so neither input is modified.
            dng_matrix dst = new dng_matrix(A);

            for (int r = 0; r < dst.Rows; r++)
            {
                for (int c = 0; c < dst.Cols; c++)
                {
                    dst[r][c] += B[r][c];
                }
            }

            return dst;
        }

        public static dng_matrix Transpose(dng_matrix A)
        {
            // Swaps the size, so a 4x3 input gives a 3x4 result.
            dng_matrix dst = new dng_matrix(A.Cols, A.Rows);

            for (int r = 0; r < dst.Rows; r++)
            {
                for (int c = 0; c < dst.Cols; c++)
                    dst[r][c] = A[c][r];
            }

            return dst;
        }

        public static dng_matrix Invert(dng_matrix A)
        {
            // 1x1 and 1xN matrices are rejected. Square 3x3 uses the cofactor formula; 2x2 and 4x4
            // use Gauss-Jordan elimination.
            if (A.Rows < 2 || A.Cols < 2)
                throw new ArgumentException("Cannot invert matrix");

            if (A.Rows == A.Cols)
            {
                if (A.Rows == 3)
                    return Invert3by3(A);

                return InvertNbyN(A);
            }
            else
            {
                // Compute "left" pseudo-inverse.
                dng_matrix At = Transpose(A);

                // For a non-square A this forms the left pseudo-inverse (Aᵀ·A)⁻¹·Aᵀ, so a 4x3
                // input goes through a 3x3 inversion and yields a 3x4 result. It needs more rows
                // than columns and independent columns; for a 3x4 input Aᵀ·A is 4x4 with rank at
                // most 3, so no inverse exists.
                return Invert(At * A) * At;
            }
        }

        public static dng_matrix Invert3by3(dng_matrix A)
        {
            double a = A[0][0];
            double b = A[0][1];
            double c = A[0][2];

            double d = A[1][0];
            double e = A[1][1];
            double f = A[1][2];

            double g = A[2][0];
            double h = A[2][1];
            double i = A[2][2];

            double[][] cofactor = new double[3][];
            cofactor[0] = new double[3];
            cofactor[1] = new double[3];
            cofactor[2] = new double[3];

            // These are the adjugate entries (cofactors already transposed), so dividing each by
            // det gives the inverse directly. Example: for diag(2, 4, 5), det is 40 and entry
            // [0][0] is 4·5 = 20, giving 0.5.
            cofactor[0][0] = e * i - h * f;
            cofactor[0][1] = h * c - b * i;
            cofactor[0][2] = b * f - e * c;

            cofactor[1][0] = g * f - d * i;
            cofactor[1][1] = a * i - g * c;
            cofactor[1][2] = d * c - a * f;

            cofactor[2][0] = d * h - g * e;
            cofactor[2][1] = g * b - a * h;
            cofactor[2][2] = a * e - d * b;

            // Determinant by expansion along the first row, reusing the first column of the
            // adjugate.
            double det = a * cofactor[0][0] + b * cofactor[1][0] + c * cofactor[2][0];

            // The threshold is absolute, not scaled to the entry size: 1e-4 times the identity has
            // det 1e-12 and is rejected. This path throws ArgumentException while InvertNbyN
            // throws InvalidOperationException, so callers of Invert must handle both.
            if (Math.Abs(det) < 1.0e-10)
                throw new ArgumentException();

            dng_matrix dst = new dng_matrix(3, 3);

            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                    dst[row][col] = cofactor[row][col] / det;
            }

            return dst;
        }

        public static dng_matrix InvertNbyN(dng_matrix A)
        {
            int i, j, k;

            int rows = A.Rows;
            int cols = 2 * rows;

            // Augmented matrix [A | I] held in a fixed 4x8 buffer; only the first rows rows and
            // 2·rows columns are used.
            double[][] temp = new double[4][];
            temp[0] = new double[8];
            temp[1] = new double[8];
            temp[2] = new double[8];
            temp[3] = new double[8];

            for (i = 0; i < rows; i++)
            {
                for (j = 0; j < rows; j++)
                {
                    temp[i][j] = A[i][j];
                    temp[i][j + rows] = (i == j) ? 1.0 : 0.0;
                }
            }

            for (i = 0; i < rows; i++)
            {
                int pivot = i;

                // Starting below zero guarantees a row is chosen even when the whole column is
                // zero; the threshold check below then rejects it.
                double pivotSize = -1.0;

                // Partial pivoting: the row with the largest magnitude in column i, at or below
                // the diagonal, is moved up to limit rounding error.
                for (k = i; k < rows; k++)
                {
                    double magnitude = Math.Abs(temp[k][i]);

                    if (magnitude > pivotSize)
                    {
                        pivotSize = magnitude;
                        pivot = k;
                    }
                }

                double pivotValue = temp[pivot][i];

                if (Math.Abs(pivotValue) < 1.0e-10)
                    throw new InvalidOperationException();

                if (i != pivot)
                {
                    // The swap covers all 2·rows columns so the right half keeps recording the
                    // same row operations.
                    for (j = 0; j < cols; j++)
                    {
                        double swapped = temp[i][j];
                        temp[i][j] = temp[pivot][j];
                        temp[pivot][j] = swapped;
                    }
                }

                for (j = 0; j < cols; j++)
                    temp[i][j] /= pivotValue;

                // Clearing the column above as well as below the pivot leaves the left half as
                // identity and the right half as the inverse, with no back substitution.
                for (k = 0; k < rows; k++)
                {
                    if (i != k)
                    {
                        // Read before the inner loop because that loop overwrites temp[k][i] when
                        // j reaches i.
                        double rowFactor = temp[k][i];

                        for (j = 0; j < cols; j++)
                            temp[k][j] -= rowFactor * temp[i][j];
                    }
                }
            }

            dng_matrix result = new dng_matrix(rows, rows);

            for (i = 0; i < rows; i++)
            {
                for (j = 0; j < rows; j++)
                    result[i][j] = temp[i][j + rows];
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// 3x3 matrix
    /// </summary>     
    public class dng_matrix_3by3 : dng_matrix
    {
        public dng_matrix_3by3() : base(3, 3)
        {

        }

        public dng_matrix_3by3(dng_matrix m)
        : base(m)
        {
            // The entries are copied before the size check, so a wrong-sized source still throws.
            if (Rows != 3 || Cols != 3)
                throw new System.ArgumentException("not a 3by3 matrix");
        }

        public dng_matrix_3by3(double a00,
                               double a01,
                               double a02,
                               double a10,
                               double a11,
                               double a12,
                               double a20,
                               double a21,
                               double a22)
        : base(3, 3)
        {
            mData[0][0] = a00;
            mData[0][1] = a01;
            mData[0][2] = a02;

            mData[1][0] = a10;
            mData[1][1] = a11;
            mData[1][2] = a12;

            mData[2][0] = a20;
            mData[2][1] = a21;
            mData[2][2] = a22;
        }

        public dng_matrix_3by3(double[] a)
        : base(3, 3)
        {
            // a must hold at least nine values in row order; extra values are ignored and fewer
            // throw IndexOutOfRangeException.
            mData[0][0] = a[0];
            mData[0][1] = a[1];
            mData[0][2] = a[2];

            mData[1][0] = a[3];
            mData[1][1] = a[4];
            mData[1][2] = a[5];

            mData[2][0] = a[6];
            mData[2][1] = a[7];
            mData[2][2] = a[8];
        }

        public dng_matrix_3by3(double a00, double a11, double a22)
        : base(3, 3)
        {
            // Off-diagonal entries stay zero from the base constructor.
            mData[0][0] = a00;
            mData[1][1] = a11;
            mData[2][2] = a22;
        }
    }

    /// <summary>
    /// 4x3 matrix
    /// </summary>   
    public class dng_matrix_4by3 : dng_matrix
    {
        public dng_matrix_4by3() : base(4, 3)
        {

        }

        public dng_matrix_4by3(dng_matrix m)
        : base(m)
        {
            if (Rows != 4 || Cols != 3)
                throw new ArgumentException("not a 4by3 matrix");
        }

        public dng_matrix_4by3(double a00,
                               double a01,
                               double a02,
                               double a10,
                               double a11,
                               double a12,
                               double a20,
                               double a21,
                               double a22,
                               double a30,
                               double a31,
                               double a32)
        : base(4, 3)
        {
            mData[0][0] = a00;
            mData[0][1] = a01;
            mData[0][2] = a02;

            mData[1][0] = a10;
            mData[1][1] = a11;
            mData[1][2] = a12;

            mData[2][0] = a20;
            mData[2][1] = a21;
            mData[2][2] = a22;

            mData[3][0] = a30;
            mData[3][1] = a31;
            mData[3][2] = a32;
        }

        public dng_matrix_4by3(double[] a)
        : base(4, 3)
        {
            // a must hold at least twelve values, three per row for four rows; extra values are
            // ignored.
            mData[0][0] = a[0];
            mData[0][1] = a[1];
            mData[0][2] = a[2];

            mData[1][0] = a[3];
            mData[1][1] = a[4];
            mData[1][2] = a[5];

            mData[2][0] = a[6];
            mData[2][1] = a[7];
            mData[2][2] = a[8];

            mData[3][0] = a[9];
            mData[3][1] = a[10];
            mData[3][2] = a[11];
        }

        /// <summary>
        /// Hides the base method with the same layout; which one runs depends on the static type of
        /// the reference.
        /// </summary>
        public new float[] ToIpp32f_3x4()
        {
            return new float[]
            {
                (float)mData[0][0],  (float)mData[1][0],  (float)mData[2][0],  (float)mData[3][0],
                (float)mData[0][1],  (float)mData[1][1],  (float)mData[2][1],  (float)mData[3][1],
                (float)mData[0][2],  (float)mData[1][2],  (float)mData[2][2],  (float)mData[3][2]
            };
        }
    }
}
