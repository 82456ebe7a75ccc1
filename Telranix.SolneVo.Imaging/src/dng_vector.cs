/*
 * Holds a numeric vector of one to four doubles in a four-slot array, with fCount giving how many
 * leading slots are in use. It provides element-wise and scalar arithmetic, matrix products,
 * comparison, parsing and formatting. The binary operators delegate to static methods that build a
 * new vector, so their operands are left unchanged; Negate, Scale, Round, SetIdentity and Clear
 * change the vector in place. Most element-wise methods return a fresh empty vector when the first
 * operand is empty, because the sized constructor refuses counts outside 1 to 4. dng_vector_3 and
 * dng_vector_4 are fixed-length variants that check their length on construction.
 */
using System;
using System.Linq;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    public class dng_vector : IFormattable
    {
        /// <summary>
        /// Number of leading entries of m_vector in use, from 0 to 4. The loops, equality, hashing
        /// and formatting look only at this many entries, but the indexer and X, Y, Z and W do not
        /// check it.
        /// </summary>
        internal int fCount;

        /// <summary>
        /// Allocated with four slots whatever the count, so slots past fCount can hold leftover
        /// values, for example after Clear. This is why formatting and MaxEntry use Take(fCount).
        /// </summary>
        internal double[] m_vector = new double[4];
      
        /// <summary>
        /// X, Y, Z and W read and write slots 0 to 3 directly, so setting W on a three-entry vector
        /// changes a slot that Count does not include.
        /// </summary>
        public double X
        {
            get { return m_vector[0]; }
            set { m_vector[0] = value; }
        }

        public double Y
        {
            get { return m_vector[1]; }
            set { m_vector[1] = value; }
        }

        public double Z
        {
            get { return m_vector[2]; }
            set { m_vector[2] = value; }
        }

        public double W
        {
            get { return m_vector[3]; }
            set { m_vector[3] = value; }
        }

        public int Count
        {
            get { return fCount; }
        }

        public double Length
        {
            get
            {
                // Sums the squares of the first fCount entries and takes the root; for [3, 4] this
                // is sqrt(25) = 5.
                if (fCount == 0)
                    return 0.0;

                double len = 0;
                for (int i = 0; i < fCount; i++)
                {
                    len += m_vector[i] * m_vector[i];
                }

                return Math.Sqrt(len);
            }
        }

        public double LengthSquared
        {
            get
            {
                // Same sum as Length without the square root, so [3, 4] gives 25.
                if (fCount == 0)
                    return 0.0;

                double len = 0;
                for (int i = 0; i < fCount; i++)
                {
                    len += m_vector[i] * m_vector[i];
                }

                return len;
            }
        }

        public static dng_vector operator -(dng_vector vector)
        {
            // Unlike the binary methods there is no empty-vector branch here, so negating an empty
            // vector throws from the dng_vector(int) constructor.
            dng_vector newvector = new dng_vector(vector.Count);
            for (int i = 0; i < vector.Count; i++)
                newvector.m_vector[i] = -vector.m_vector[i];

            return newvector;
        }

        public void Negate()
        {
            // In-place counterpart of unary minus; on an empty vector the loop does nothing.
            for (int i = 0; i < Count; i++)
                m_vector[i] = -m_vector[i];
        }

        /// <summary>
        ///	Add a vector
        /// </summary>
        public static dng_vector operator +(dng_vector vector1, dng_vector vector2)
        {
            return Add(vector1, vector2);
        }

        /// <summary>
        ///	Add vectors
        /// </summary>
        public static dng_vector Add(dng_vector vector1, dng_vector vector2)
        {
            // The result length comes from vector1 alone; vector2 is read at the same indices
            // without comparing its Count.
            int count = vector1.Count;
            // dng_vector(0) would throw, so an empty first operand yields a new empty vector from
            // the parameterless constructor; the other element-wise methods follow the same
            // pattern.
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector1.m_vector[i] + vector2.m_vector[i];

            return ret;
        }

        /// <summary>
        ///	Subtract a vector
        /// </summary>
        public static dng_vector operator -(dng_vector vector1, dng_vector vector2)
        {
            return Subtract(vector1, vector2);
        }

        /// <summary>
        ///	Subtract a vector
        /// </summary>
        public static dng_vector Subtract(dng_vector vector1, dng_vector vector2)
        {
            int count = vector1.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector1.m_vector[i] - vector2.m_vector[i];

            return ret;
        }

        /// <summary>
        ///	Component-wise divide
        /// </summary>
        public static dng_vector Divide(dng_vector vector1, dng_vector vector2)
        {
            int count = vector1.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            // Double division does not throw, so a zero entry in vector2 gives an infinity, or NaN
            // where the vector1 entry is also 0.
            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector1.m_vector[i] / vector2.m_vector[i];

            return ret;
        }

        /// <summary>
        ///	Multiply by a scalar
        /// </summary>
        public static dng_vector operator *(dng_vector vector, double scalar)
        {
            return Multiply(vector, scalar);
        }

        /// <summary>
        ///	Component-wise divide
        /// </summary>
        public static dng_vector operator /(dng_vector vector, dng_vector vector2)
        {
            return Divide(vector, vector2);
        }

        /// <summary>
        ///	Add a scalar
        /// </summary>
        public static dng_vector operator +(dng_vector vector, double scalar)
        {
            return Add(vector, scalar);
        }

        /// <summary>
        ///	Subtract a scalar
        /// </summary>
        public static dng_vector operator -(dng_vector vector, double scalar)
        {
            return Subtract(vector, scalar);
        }

        /// <summary>
        ///	Multiple by a scalar
        /// </summary>
        public static dng_vector Multiply(dng_vector vector, double scalar)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector.m_vector[i] * scalar;

            return ret;
        }

        /// <summary>
        ///	Add a scalar
        /// </summary>
        public static dng_vector Add(dng_vector vector, double scalar)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector.m_vector[i] + scalar;

            return ret;
        }

        /// <summary>
        ///	Subtract a scalar
        /// </summary>
        public static dng_vector Subtract(dng_vector vector, double scalar)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector.m_vector[i] - scalar;

            return ret;
        }

        /// <summary>
        ///	Multiple by a scalar
        /// </summary>
        public static dng_vector operator *(double scalar, dng_vector vector)
        {
            return Multiply(vector, scalar);
        }

        /// <summary>
        ///	Multiple by a scalar
        /// </summary>
        public static dng_vector Multiply(double scalar, dng_vector vector)
        {
            return Multiply(vector, scalar);
        }

        /// <summary>
        ///	Divide by a scalar
        /// </summary>
        public static dng_vector operator /(dng_vector vector, double scalar)
        {
            // Divides by multiplying with the reciprocal, so a scalar of 0 makes every entry an
            // infinity, or NaN where the entry is 0.
            return Multiply(vector, 1.0 / scalar);
        }

        /// <summary>
        ///	Divide by a scalar
        /// </summary>
        public static dng_vector Divide(dng_vector vector, double scalar)
        {
            return Multiply(vector, 1.0 / scalar);
        }

        /// <summary>
        ///	Multiply by a matrix
        /// </summary>
        public static dng_vector operator *(dng_vector vector, dng_matrix matrix)
        {
            return Multiply(vector, matrix);
        }

        /// <summary>
        ///	Multiply by a matrix
        /// </summary>
        public static dng_vector operator *(dng_matrix matrix, dng_vector vector)
        {
            // Both operand orders give the same matrix-times-column product; vector * matrix is
            // not treated as a row vector times a matrix.
            return Multiply(vector, matrix);
        }

        /// <summary>
        ///	multiply vector by a matrix
        /// </summary>
        public static dng_vector Multiply(dng_vector vector, dng_matrix matrix)
        {
            // Despite the argument order, this forms the matrix times a column vector: entry i is
            // the dot product of matrix row i with the vector. For the 3 by 3 diagonal matrix with
            // 1, 2, 3 on its diagonal and the vector [1, 1, 1], the result is [1, 2, 3].
            if (matrix.Cols != vector.Count)
                throw new System.ArgumentException("Cannot multiply vector by matrix.");

            // The result has matrix.Rows entries, so a matrix with more than four or fewer than
            // one row throws here.
            dng_vector ret = new dng_vector(matrix.Rows);

            for (int i = 0; i < ret.Count; i++)
            {
                ret.m_vector[i] = 0.0;

                for (int j = 0; j < matrix.Cols; j++)
                {
                    System.Double v = matrix[i][j];
                    System.Double u = vector[j];

                    ret.m_vector[i] += v * u;
                }
            }

            return ret;
        }
        public static dng_vector Multiply(dng_matrix matrix, dng_vector vector)
        {
            return Multiply(vector, matrix);
        }

        /// <summary>
        ///	multiply vector1 by vector2
        /// </summary>
        public static dng_vector operator *(dng_vector vector1, dng_vector vector2)
        {
            return Multiply(vector1, vector2);
        }

        /// <summary>
        /// Element-wise product, not a dot product; [1, 2, 3] times [4, 5, 6] gives [4, 10, 18].
        /// Use Dot for the summed form.
        /// </summary>
        public static dng_vector Multiply(dng_vector vector1, dng_vector vector2)
        {
            int count = vector1.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            for (int i = 0; i < count; i++)
                ret.m_vector[i] = vector1.m_vector[i] * vector2.m_vector[i];

            return ret;
        }

        /// <summary>
        ///	Euclidean distance between two vectors
        /// </summary>
        public static double Distance(dng_vector vector1, dng_vector vector2)
        {
            // Length of the difference vector: [0, 0] and [3, 4] are 5 apart. An empty vector1
            // gives an empty difference and a distance of 0.
            dng_vector diff = vector1 - vector2;

            return Math.Sqrt(Dot(diff, diff));
        }

        /// <summary>
        /// Saturate all values to [0,1]
        /// </summary>
        public static dng_vector Saturate(dng_vector vector)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            // Min then Max clamp each entry, so -0.2 becomes 0, 0.4 stays 0.4 and 1.5 becomes 1.
            for (int i = 0; i < count; i++)
                ret.m_vector[i] = Math.Max(0.0, Math.Min(1.0, vector.m_vector[i]));

            return ret;
        }

        /// <summary>
        /// SQRT all values
        /// </summary>
        public static dng_vector Sqrt(dng_vector vector)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            // Negative entries give NaN from Math.Sqrt rather than an exception.
            for (int i = 0; i < count; i++)
                ret.m_vector[i] = Math.Sqrt(vector.m_vector[i]);

            return ret;
        }

        /// <summary>
        /// Compute max(vector,scalar)
        /// </summary>
        public static dng_vector Max(dng_vector vector, double scalar)
        {
            int count = vector.Count;
            if (count == 0)
                return new dng_vector();

            dng_vector ret = new dng_vector(count);

            // Raises each entry to at least scalar and never lowers one; Max([-1, 2], 0) gives [0,
            // 2].
            for (int i = 0; i < count; i++)
                ret.m_vector[i] = Math.Max(scalar, vector.m_vector[i]);

            return ret;
        }

        /// <summary>
        ///	Returns the dot product of two vectors
        /// </summary>
        public static double Dot(dng_vector vector1, dng_vector vector2)
        {
            double result = 0.0;

            // Runs over vector1.Count entries only; [1, 2, 3] with [4, 5, 6] gives 4 + 10 + 18 =
            // 32, and an empty vector1 gives 0.
            for (int i = 0; i < vector1.Count; i++)
                result += vector1.m_vector[i] * vector2.m_vector[i];

            return result;
        }

        /// <summary>
        ///	Creates an empty vector
        /// </summary>
        public dng_vector()
        {
            // The slots keep the new array's zeros; only the count marks the vector as empty.
            fCount = 0;
        }

        /// <summary>
        ///	sets the vector to a zero vector of the given dimension
        /// </summary>
        public dng_vector(int count)
        {

            // The limit matches the four-slot backing array.
            if (count < 1 || count > 4)
                throw new ArgumentOutOfRangeException("count must be [1,4]");

            fCount = count;

            for (int i = 0; i < fCount; i++)
                m_vector[i] = 0.0;

        }

        /// <summary>
        ///	construct vector from another vector
        /// </summary>
        public dng_vector(dng_vector v)
        {

            // Copies only the first fCount entries; the remaining slots of this vector's own array
            // stay zero.
            fCount = v.fCount;

            for (int i = 0; i < fCount; i++)
                m_vector[i] = v.m_vector[i];

        }

        /// <summary>
        ///	makes the vector empty
        /// </summary>
        public void Clear()
        {
            // Only the count is reset; the stored entries remain in m_vector and can still be read
            // through the indexer or X to W.
            fCount = 0;
        }

        /// <summary>
        ///	sets the vector to be the identity vector (e.g. [1,1,1,1])
        /// </summary>
        public void SetIdentity(int count)
        {
            // There is no range check here: a count above 4 throws IndexOutOfRangeException in the
            // loop after fCount has already been set. Slots beyond count keep their old values.
            fCount = count;

            for (int i = 0; i < count; i++)
                m_vector[i] = 1.0;
        }

        /// <summary>
        ///	gets to reads a value of the vector
        /// </summary>
        public double this[int index]
        {

            // Indexes the four-slot array directly, so indices 0 to 3 are accepted whatever Count
            // is, and only indices outside 0 to 3 throw.
            get { return m_vector[index]; }

            set { m_vector[index] = value; }

        }

        /// <summary>
        ///	determines equality with another vector
        /// </summary>
        public static bool operator ==(dng_vector vector1, dng_vector vector2)
        {
            // Compares the counts, then the first Count entries exactly. Both operands are
            // dereferenced, so neither may be null. Because double != is used, a NaN entry makes a
            // vector unequal to itself.
            if (vector1.Count != vector2.Count)
                return false;

            for (int i = 0; i < vector1.Count; i++)
                if (vector1.m_vector[i] != vector2.m_vector[i])
                    return false;

            return true;
        }

        /// <summary>
        ///	determines non-equality with another vector
        /// </summary>
        public static bool operator !=(dng_vector vector1, dng_vector vector2)
        {
            return !(vector1 == vector2);
        }

        /// <summary>
        ///	does the same thing as ==
        /// </summary>
        public static bool Equals(dng_vector vector1, dng_vector vector2)
        {
            return vector1 == vector2;
        }

        public override bool Equals(object o)
        {
            // The null and type test keeps == from being reached with a null or non-vector
            // argument.
            if (o == null || !(o is dng_vector))
            {
                return false;
            }

            dng_vector value = (dng_vector)o;
            return Equals(this, value);
        }

        public bool Equals(dng_vector value)
        {
            // Unlike Equals(object), this passes value straight to ==, so value must not be null.
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            // XORs the hash codes of the first Count entries, so order does not matter: [1, 2] and
            // [2, 1] share a hash. An empty vector hashes to 0.
            int hash = 0;

            for (int i = 0; i < Count; i++)
                hash ^= m_vector[i].GetHashCode();

            return hash;
        }

        public static dng_vector Parse(string source)
        {

            TokenizerHelper helper = new TokenizerHelper(source, System.Globalization.CultureInfo.InvariantCulture);
            dng_vector vector = new dng_vector();
            while (helper.NextToken())
            {
                vector.m_vector[vector.fCount++] = Convert.ToDouble(helper.GetCurrentToken(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return vector;

        }

        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        public string ToString(System.IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // Formats only the first fCount entries, each with format and provider, and joins them
            // with the separator that TokenizerHelper returns for provider. An empty vector yields
            // an empty string.
            return String.Join(TokenizerHelper.GetNumericListSeparator(provider).ToString(),
                ((System.Collections.Generic.IEnumerable<double>)m_vector).Take(fCount).Select<double, string>(s => s.ToString(format, provider)));
        }
        public bool IsEmpty { get { return fCount == 0; } }

        public bool NotEmpty { get { return fCount != 0; } }

        /// <summary>
        /// Guarded because Max and Min throw InvalidOperationException on an empty sequence, so an
        /// empty vector reports 0.0. Take(fCount) keeps unused slots out of the result.
        /// </summary>
        public double MaxEntry { get { return fCount != 0 ? m_vector.Take(fCount).Max() : 0.0; } }

        public double MinEntry { get { return fCount != 0 ? m_vector.Take(fCount).Min() : 0.0; } }

        public void Scale(double factor)
        {
            // In-place counterpart of Multiply(vector, scalar).
            for (int i = 0; i < Count; i++)
                m_vector[i] *= factor;
        }

        public void Round(double factor)
        {
            // Rounds each entry to a grid of 1 / factor with Math.Round's default
            // round-half-to-even. With factor 100, 1.23456 becomes round(123.456) = 123 times
            // 0.01, about 1.23, and 0.125 becomes round(12.5) = 12, giving 0.12.
            double invFactor = 1.0 / factor;

            for (int i = 0; i < Count; i++)
            {
                m_vector[i] = Math.Round(m_vector[i] * factor) * invFactor;
            }
        }

        public dng_matrix AsDiagonal()
        {
            // Builds a Count by Count dng_matrix and writes only the diagonal; off-diagonal
            // entries are whatever the dng_matrix constructor leaves.
            dng_matrix result = new dng_matrix(Count, Count);
            for (int i = 0; i < Count; i++)
            {
                result[i][i] = m_vector[i];
            }

            return result;
        }

        public dng_matrix AsColumn()
        {
            // One column with Count rows, so [1, 2, 3] becomes a 3 by 1 matrix.
            dng_matrix result = new dng_matrix(Count, 1);
            for (int i = 0; i < Count; i++)
            {
                result[i][0] = m_vector[i];
            }

            return result;
        }
    }

    /*****************************************************************************/
    public class dng_vector_3 : dng_vector
    {
        /// <summary>
        /// A zero vector of three entries.
        /// </summary>
        public dng_vector_3()
            : base(3)
        {
        }

        public dng_vector_3(dng_vector v)
            : base(v)
        {
            // The base copy runs first, so the check applies to the copied length, and a vector of
            // another length throws ArgumentException only after it has been copied.
            if (Count != 3)
                throw new ArgumentException("v must be a vector 3");
        }

        public dng_vector_3(double a0, double a1, double a2)
            : base(3)
        {
            m_vector[0] = a0;
            m_vector[1] = a1;
            m_vector[2] = a2;
        }
    }

    /*****************************************************************************/
    public class dng_vector_4 : dng_vector
    {
        public dng_vector_4()
            : base(4)
        {
        }

        public dng_vector_4(dng_vector v)
            : base(v)
        {
            // Same copy-then-check order as dng_vector_3, requiring four entries.
            if (Count != 4)
                throw new ArgumentException("v must be a vector 4");
        }

        public dng_vector_4(double a0, double a1, double a2, double a3)
            : base(4)
        {
            m_vector[0] = a0;
            m_vector[1] = a1;
            m_vector[2] = a2;
            m_vector[3] = a3;
        }
    }
}
