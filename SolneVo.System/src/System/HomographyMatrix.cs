/*
 * Represents a 3×3 projective transform (homography) for 2D points in homogeneous coordinates. It
 * is stored in the row-vector layout of WPF's Matrix, where a point (x, y, 1) multiplies the
 * matrix from the left and the third row holds the translation. The Create* methods build
 * elementary scaling, rotation, skew, translation and rectification matrices. The plain instance
 * methods append these to the current transform through the * operator, and the *Prepend methods
 * put them in front of it. CreateWarp fits a matrix to four point correspondences by Gaussian
 * elimination. The Transform overloads map points, rects and vectors, dividing by the resulting z
 * for Point and Rect inputs only.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace System
{
	/// <summary>
	/// Value type: assignment and argument passing copy all nine entries, so mutating methods such
	/// as Rotate or Invert change only the variable they are called on.
	/// </summary>
	public struct HomographyMatrix : IFormattable
	{
		private const double DegreesToRadians = 0.017453292519943295;

		/// <summary>
		/// Shared identity returned by Identity; because the struct is copied on return, callers
		/// that modify the returned value never alter this field.
		/// </summary>
		private static HomographyMatrix s_identity = CreateIdentity();

		/// <summary>
		/// Entries of the row-vector matrix [[_m11, _m12, _m13], [_m21, _m22, _m23], [_offsetX,
		/// _offsetY, _m33]]: a point maps as x' = x*_m11 + y*_m21 + z*_offsetX, y' = x*_m12 +
		/// y*_m22 + z*_offsetY, z' = x*_m13 + y*_m23 + z*_m33. _m13 and _m23 carry the perspective
		/// terms and are zero for affine matrices.
		/// </summary>
		internal double _m11;
		internal double _m12;
		internal double _m13;
		internal double _m21;
		internal double _m22;
		internal double _m23;
		internal double _offsetX;
		internal double _offsetY;
		internal double _m33;

		/// <summary>
		/// Solves an augmented system in place, with b columns and b − 1 rows. The last column is
		/// the right-hand side, and on return a[i, b − 1] holds unknown i. Forward elimination uses
		/// partial pivoting, and a column without a usable pivot is skipped without advancing the
		/// row. Back substitution then assumes every row i has its leading 1 in column i, so the
		/// result is meaningful only for a full-rank system.
		/// </summary>
		private static void SolveGaussian(ref double[,] a, int b)
		{
			// c is the next row to receive a pivot and d the current column; f is both the row
			// count and the index of the right-hand-side column.
			int c = 0;
			int d = 0;
			int f = b - 1;
			for (; c < f && d < b; d++)
			{
				int g = c;
				// Pick the row from c downward with the largest magnitude in column d, so later
				// divisions use the biggest available pivot.
				for (int h = c + 1; h < f; h++)
				{
					if (Math.Abs(a[h, d]) > Math.Abs(a[g, d]))
					{
						g = h;
					}
				}
				// A column whose entries from row c down are all zero has no pivot; d advances but
				// c does not, leaving that unknown undetermined.
				if (a[g, d] != 0.0)
				{
					double i;
					if (c != g)
					{
						for (int k = 0; k < b; k++)
						{
							double l = a[c, k];
							a[c, k] = a[g, k];
							a[g, k] = l;
						}
					}
					// The pivot is cached in i because the loop below overwrites a[c, d] partway
					// through; afterwards the pivot row, right-hand side included, has a 1 at
					// column d.
					i = a[c, d];
					for (int m = 0; m < b; m++)
					{
						// C# only - ref variable
						ref double u = ref a[c, m];
						u = u / i;
					}
					// Subtract multiples of the pivot row so column d is zero below the pivot; p
					// is read first because the inner loop overwrites a[o, d].
					for (int o = c + 1; o < f; o++)
					{
						double p = a[o, d];
						for (int r = 0; r < b; r++)
						{
							// C# only - ref variable
							ref double v = ref a[o, r];
							v = v - p * a[c, r];
						}
					}
					c++;
				}
			}
			// Back substitution from row f − 2 upward, since row f − 1 already holds its unknown.
			// Example with three unknowns: a[1,3] -= a[1,2]*a[2,3], then a[0,3] -= a[0,1]*a[1,3] +
			// a[0,2]*a[2,3], using the already updated a[1,3].
			for (int s = f - 2; s >= 0; s--)
			{
				for (int t = s + 1; t < b - 1; t++)
				{
					// C# only - ref variable
					ref double w = ref a[s, f];
					w = w - a[s, t] * a[t, f];
				}
			}
		}

		/// <summary>
		/// Fits the homography that sends the corners of srcRoi (top-left, top-right, bottom-right,
		/// bottom-left) to dstPoints[0] through dstPoints[3] respectively.
		/// </summary>
		public static HomographyMatrix CreateWarp(Int32Rect srcRoi, Point[] dstPoints)
		{
			return CreateWarp(new[] { srcRoi.TopLeft().AsPoint(), srcRoi.TopRight().AsPoint(), srcRoi.BottomRight().AsPoint(), srcRoi.BottomLeft().AsPoint() }, dstPoints);
		}

		/// <summary>
		/// Each of the first four correspondences gives two linear equations in the eight unknowns
		/// H11..H32, with H33 fixed at 1; the ninth column is the right-hand side. Only indices 0
		/// to 3 are read, so shorter arrays throw and extra entries are ignored. Degenerate point
		/// sets make the system singular, and SolveGaussian then gives no meaningful result.
		/// </summary>
		public static HomographyMatrix CreateWarp(Point[] srcPoints, Point[] dstPoints)
		{
			double[,] equations = new double[,]
			{
				{ -srcPoints[0].X, -srcPoints[0].Y, -1, 0, 0, 0, srcPoints[0].X * dstPoints[0].X, srcPoints[0].Y * dstPoints[0].X, -dstPoints[0].X },
				{ 0, 0, 0, -srcPoints[0].X, -srcPoints[0].Y, -1, srcPoints[0].X * dstPoints[0].Y, srcPoints[0].Y * dstPoints[0].Y, -dstPoints[0].Y },
				{ -srcPoints[1].X, -srcPoints[1].Y, -1, 0, 0, 0, srcPoints[1].X * dstPoints[1].X, srcPoints[1].Y * dstPoints[1].X, -dstPoints[1].X },
				{ 0, 0, 0, -srcPoints[1].X, -srcPoints[1].Y, -1, srcPoints[1].X * dstPoints[1].Y, srcPoints[1].Y * dstPoints[1].Y, -dstPoints[1].Y },
				{ -srcPoints[2].X, -srcPoints[2].Y, -1, 0, 0, 0, srcPoints[2].X * dstPoints[2].X, srcPoints[2].Y * dstPoints[2].X, -dstPoints[2].X },
				{ 0, 0, 0, -srcPoints[2].X, -srcPoints[2].Y, -1, srcPoints[2].X * dstPoints[2].Y, srcPoints[2].Y * dstPoints[2].Y, -dstPoints[2].Y },
				{ -srcPoints[3].X, -srcPoints[3].Y, -1, 0, 0, 0, srcPoints[3].X * dstPoints[3].X, srcPoints[3].Y * dstPoints[3].X, -dstPoints[3].X },
				{ 0, 0, 0, -srcPoints[3].X, -srcPoints[3].Y, -1, srcPoints[3].X * dstPoints[3].Y, srcPoints[3].Y * dstPoints[3].Y, -dstPoints[3].Y }
			};
			// 9 is the column count of the augmented matrix; afterwards equations[i, 8] holds
			// unknown i.
			SolveGaussian(ref equations, 9);
			// Results go through the H properties, which use the column-vector naming, so they
			// land transposed in the stored fields (H12 sets _m21, H31 sets _m13).
			return new HomographyMatrix
			{
				H11 = equations[0, 8],
				H12 = equations[1, 8],
				H13 = equations[2, 8],
				H21 = equations[3, 8],
				H22 = equations[4, 8],
				H23 = equations[5, 8],
				H31 = equations[6, 8],
				H32 = equations[7, 8],
				H33 = 1
			};
		}

		/// <summary>
		/// Takes entries in stored row-vector order, the same order MultiplyMatrix, Parse and
		/// ConvertToString use.
		/// </summary>
		internal HomographyMatrix(double m11, double m12, double m13, double m21, double m22, double m23, double offsetX, double offsetY, double m33)
		{
			_m11 = m11;
			_m12 = m12;
			_m13 = m13;
			_m21 = m21;
			_m22 = m22;
			_m23 = m23;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_m33 = m33;
		}

		/// <summary>
		/// Embeds a WPF affine Matrix; the perspective column becomes (0, 0, 1), so IsAffine holds
		/// for the result.
		/// </summary>
		public HomographyMatrix(Matrix m)
		{
			_m11 = m.M11;
			_m12 = m.M12;
			_m13 = 0;
			_m21 = m.M21;
			_m22 = m.M22;
			_m23 = 0;
			_offsetX = m.OffsetX;
			_offsetY = m.OffsetY;
			_m33 = 1;
		}

		/// <summary>
		/// Keeps only the affine part and drops _m13, _m23 and _m33, so the result equals this
		/// transform only when IsAffine is true.
		/// </summary>
		public Matrix ToMatrix()
		{
			return new Matrix(_m11, _m12,
							   _m21, _m22,
							   _offsetX, _offsetY);
		}

		/// <summary>
		/// Reads h in row-major column-vector order (H11, H12, H13, H21, …), the order ToArray
		/// writes. Only an array of exactly nine elements supplies H33; any other length of at
		/// least eight uses 1, and fewer than eight throws.
		/// </summary>
		public HomographyMatrix(double[] h)
		{
			_m11 = h[0];
			_m21 = h[1];
			_offsetX = h[2];
			_m12 = h[3];
			_m22 = h[4];
			_offsetY = h[5];
			_m13 = h[6];
			_m23 = h[7];
			_m33 = (h.Length == 9) ? h[8] : 1;
		}

		/// <summary>
		/// Same layout as ToArray2D: h[r, c] is row r, column c of the column-vector matrix, and h
		/// must be at least 3×3.
		/// </summary>
		public HomographyMatrix(double[,] h)
		{
			_m11 = h[0, 0];
			_m21 = h[0, 1];
			_offsetX = h[0, 2];
			_m12 = h[1, 0];
			_m22 = h[1, 1];
			_offsetY = h[1, 2];
			_m13 = h[2, 0];
			_m23 = h[2, 1];
			_m33 = h[2, 2];
		}

		/// <summary>
		/// Exact floating-point comparison: rounding residue, such as the tiny sine left by
		/// CreateRotation(360), makes this false.
		/// </summary>
		public bool IsIdentity
		{
			get
			{
				return (_m11 == 1.0 && _m12 == 0.0 && _m13 == 0.0 && _m21 == 0.0 && _m22 == 1.0 &&
					_m23 == 0.0 && _offsetX == 0.0 && _offsetY == 0.0 && _m33 == 1.0);
			}
		}

		/// <summary>
		/// Row-vector product matrix1 × matrix2: transforming by the result equals transforming by
		/// matrix1 and then by matrix2. matrix1 is a copy, so the caller's operand is not changed.
		/// </summary>
		public static HomographyMatrix operator *(HomographyMatrix matrix1, HomographyMatrix matrix2)
		{
			MultiplyMatrix(ref matrix1, matrix2);
			return matrix1;
		}

		/// <summary>
		/// The new matrix acts after the existing transform.
		/// </summary>
		public void Append(HomographyMatrix matrix)
		{
			this *= matrix;
		}

		/// <summary>
		/// The new matrix acts before the existing transform.
		/// </summary>
		public void Prepend(HomographyMatrix matrix)
		{
			this = matrix * this;
		}

		/// <summary>
		/// angle is in degrees; % keeps the sign, so 450 becomes 90 and −450 becomes −90 before
		/// conversion to radians.
		/// </summary>
		public void Rotate(double angle)
		{
			angle %= 360.0;
			this *= CreateRotationRadians(angle * DegreesToRadians);
		}

		public void RotatePrepend(double angle)
		{
			angle %= 360.0;
			this = CreateRotationRadians(angle * DegreesToRadians) * this;
		}

		/// <summary>
		/// Because the rotation is appended, (centerX, centerY) refers to coordinates already
		/// produced by the current matrix.
		/// </summary>
		public void RotateAt(double angle, double centerX, double centerY)
		{
			angle %= 360.0;
			this *= CreateRotationRadians(angle * DegreesToRadians, centerX, centerY);
		}

		public void RotateAtPrepend(double angle, double centerX, double centerY)
		{
			angle %= 360.0;
			this = CreateRotationRadians(angle * DegreesToRadians, centerX, centerY) * this;
		}

		/// <summary>
		/// Appends CreateRectifyAt, which sends the line through v1 and v2 to the line at infinity
		/// around the given center.
		/// </summary>
		public void RectifyAt(Vector3D v1, Vector3D v2, double centerX, double centerY)
		{
			this *= CreateRectifyAt(v1, v2, centerX, centerY);
		}

		public void Rectify(Vector3D vp1, Vector3D vp2)
		{
			this *= CreateRectify(vp1, vp2);
		}

		public void RectifyPrepend(Vector3D vp1, Vector3D vp2)
		{
			this = CreateRectify(vp1, vp2) * this;
		}

		/// <summary>
		/// In the CreateRectify overloads a Point is a finite point (w = 1) and a Vector is a
		/// direction (w = 0).
		/// </summary>
		public void Rectify(Point vp1, Point vp2)
		{
			this *= CreateRectify(vp1, vp2);
		}

		public void RectifyPrepend(Point vp1, Point vp2)
		{
			this = CreateRectify(vp1, vp2) * this;
		}

		public void Rectify(Point vp1, Vector vp2)
		{
			this *= CreateRectify(vp1, vp2);
		}

		public void RectifyPrepend(Point vp1, Vector vp2)
		{
			this = CreateRectify(vp1, vp2) * this;
		}

		public void Rectify(Vector vp1, Point vp2)
		{
			this *= CreateRectify(vp1, vp2);
		}

		public void RectifyPrepend(Vector vp1, Point vp2)
		{
			this = CreateRectify(vp1, vp2) * this;
		}

		public void Scale(double scaleX, double scaleY)
		{
			this *= CreateScaling(scaleX, scaleY);
		}

		public void ScalePrepend(double scaleX, double scaleY)
		{
			this = CreateScaling(scaleX, scaleY) * this;
		}

		public void ScaleAt(double scaleX, double scaleY, double centerX, double centerY)
		{
			this *= CreateScaling(scaleX, scaleY, centerX, centerY);
		}

		/// <summary>
		/// Uniform variant: one factor for both axes.
		/// </summary>
		public void ScaleAt(double scale, double centerX, double centerY)
		{
			this *= CreateScaling(scale, scale, centerX, centerY);
		}

		public void ScaleAtPrepend(double scaleX, double scaleY, double centerX, double centerY)
		{
			this = CreateScaling(scaleX, scaleY, centerX, centerY) * this;
		}

		public void ScaleAtPrepend(double scale, double centerX, double centerY)
		{
			this = CreateScaling(scale, scale, centerX, centerY) * this;
		}

		/// <summary>
		/// Degrees, wrapped with % as in Rotate, and appended after the current transform.
		/// </summary>
		public void Skew(double skewX, double skewY)
		{
			skewX %= 360.0;
			skewY %= 360.0;
			this *= CreateSkewRadians(skewX * DegreesToRadians, skewY * DegreesToRadians);
		}

		public void SkewPrepend(double skewX, double skewY)
		{
			skewX %= 360.0;
			skewY %= 360.0;
			this = CreateSkewRadians(skewX * DegreesToRadians, skewY * DegreesToRadians) * this;
		}

		/// <summary>
		/// Appends three steps in order: move the center to the origin, skew, move back. The point
		/// (centerX, centerY), as output by the current matrix, therefore stays fixed.
		/// </summary>
		public void SkewAt(double skewX, double skewY, double centerX, double centerY)
		{
			skewX %= 360.0;
			skewY %= 360.0;
			Translate(-centerX, -centerY);
			Skew(skewX, skewY);
			Translate(centerX, centerY);
		}

		/// <summary>
		/// Builds the same center-fixed skew on a fresh identity and puts it in front, so here the
		/// center is in input coordinates.
		/// </summary>
		public void SkewAtPrepend(double skewX, double skewY, double centerX, double centerY)
		{
			skewX %= 360.0;
			skewY %= 360.0;
			HomographyMatrix h;
            h = Identity;
			h.Translate(-centerX, -centerY);
			h.Skew(skewX, skewY);
			h.Translate(centerX, centerY);
			this = h * this;
		}

		public void Translate(double offsetX, double offsetY)
		{
			this *= CreateTranslation(offsetX, offsetY);
		}

		public void TranslatePrepend(double offsetX, double offsetY)
		{
			this = CreateTranslation(offsetX, offsetY) * this;
		}

		/// <summary>
		/// Row-by-column product of a and b, written back into a. All nine sums are evaluated as
		/// constructor arguments before the assignment, so the old entries of a are read intact.
		/// </summary>
		private static void MultiplyMatrix(ref HomographyMatrix a, HomographyMatrix b)
		{
			a = new HomographyMatrix(
				a._m11 * b._m11 + a._m12 * b._m21 + a._m13 * b._offsetX,
				a._m11 * b._m12 + a._m12 * b._m22 + a._m13 * b._offsetY,
				a._m11 * b._m13 + a._m12 * b._m23 + a._m13 * b._m33,
				a._m21 * b._m11 + a._m22 * b._m21 + a._m23 * b._offsetX,
				a._m21 * b._m12 + a._m22 * b._m22 + a._m23 * b._offsetY,
				a._m21 * b._m13 + a._m22 * b._m23 + a._m23 * b._m33,
				a._offsetX * b._m11 + a._offsetY * b._m21 + a._m33 * b._offsetX,
				a._offsetX * b._m12 + a._offsetY * b._m22 + a._m33 * b._offsetY,
				a._offsetX * b._m13 + a._offsetY * b._m23 + a._m33 * b._m33
			);
		}

		public static HomographyMatrix Identity
		{
			get
			{
				return s_identity;
			}
		}

		/// <summary>
		/// default(HomographyMatrix) is all zeros; SetMatrix fills the diagonal and sets _m33 to 1.
		/// </summary>
		public static HomographyMatrix CreateIdentity()
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, 0, 0, 1, 0, 0);
			return result;
		}

		/// <summary>
		/// Builds a perspective correction from vanishing points v1, v2, v3, principal point p and
		/// focalLength, using the Homography and Homogeneous helpers. The matrix gets perspective
		/// terms from v0v and is conjugated by a translation about t0v. It is then stretched along
		/// y about t0v by d / d1, the p–Po distance before versus after the warp; for example, d =
		/// 120 and d1 = 80 give a y scale of 1.5.
		/// </summary>
		public static HomographyMatrix CreateRectification(Vector3D v1, Vector3D v2, Vector3D v3, Vector3D p, double focalLength)
		{
			// line containing vanishing point v1 and the principle point
			Vector3D v1p12 = Vector3D.CrossProduct(v1, p);

			// line at infinity
			Vector3D linf = Homogeneous.PolarLine
			(
				Homography.RelativeTo(v1, p),
				focalLength
			);

			// The cross product of two homogeneous points is the line through them, here the line
			// joining v2 and v3; crossing two lines likewise gives their meeting point Po.
			Vector3D v23l = Vector3D.CrossProduct(v2, v3);
			Vector3D Po = Homography.Project(Vector3D.CrossProduct(v1p12, v23l));

			// A = v1p12 x linf
			Homography.Project(Vector3D.CrossProduct(v1p12, linf));

			// Distance from p to Po before the warp; the final ScaleAt restores it.
			double d = Homography.DistancePointPoint(p, Po);
			Vector3D midpoint = Homogeneous.Midpoint(Po, p);

			// Anchor t0v takes x from p and y from the midpoint of Po and p, each divided by its
			// own Z to get Cartesian values.
			System.Windows.Media.Media3D.Vector3D t0v = new System.Windows.Media.Media3D.Vector3D
			(
				p.X / p.Z,
				midpoint.Y / midpoint.Z,
				1
			);

			System.Windows.Media.Media3D.Vector3D v0v = System.Windows.Media.Media3D.Vector3D.CrossProduct
			(
				Homography.RelativeTo(v1, t0v),
				new System.Windows.Media.Media3D.Vector3D(1, 0, 0)
			);

			// Only the perspective terms _m13 and _m23 are set; a zero v0v.Z gives infinite or NaN
			// entries.
			HomographyMatrix m = Identity;
			m.H31 = v0v.X / v0v.Z;
			m.H32 = v0v.Y / v0v.Z;

			// Prepending −t0v and appending +t0v makes t0v act as the origin for the perspective
			// terms.
			m.TranslatePrepend(-t0v.X, -t0v.Y);
			m.Translate(t0v.X, t0v.Y);

			// Transform(Vector3D) multiplies the full homogeneous vector without dividing by z, so
			// these results stay homogeneous.
			Vector3D st0o = m.Transform(p);
			Vector3D sPo = m.Transform(Po);

			double d1 = Homography.DistancePointPoint(st0o, sPo);

			m.ScaleAt(1, d / d1, t0v.X, t0v.Y);

			return m;
		}

		/// <summary>
		/// Builds the matrix that sends the line through v1 and v2 to infinity, relative to
		/// (centerX, centerY). Inputs for which IsFinite holds are divided by Z and shifted to
		/// center-relative coordinates. Other inputs are used as given, which suits directions,
		/// because a translation does not move a point with w = 0.
		/// </summary>
		public static HomographyMatrix CreateRectifyAt(Vector3D v1, Vector3D v2, double centerX, double centerY)
		{
			if (Homography.IsFinite(v1))
			{
				v1 /= v1.Z;
				v1.X -= centerX;
				v1.Y -= centerY;
			}

			if (Homography.IsFinite(v2))
			{
				v2 /= v2.Z;
				v2.X -= centerX;
				v2.Y -= centerY;
			}

			// Homogeneous line through v1 and v2.
			Vector3D p = Vector3D.CrossProduct(v1, v2);

			HomographyMatrix m;
            m = default(HomographyMatrix);
			m.SetMatrix(1, 0, 0, 1, 0, 0);
			// The third row of the column-vector matrix becomes (p.X/p.Z, p.Y/p.Z, 1), so a point
			// (x, y, 1) gets z' = (p.X*x + p.Y*y + p.Z)/p.Z. That is 0 exactly on line p, so those
			// points map to infinity. A p.Z of 0, meaning a line through the center, gives
			// infinite or NaN entries.
			m.H31 = p.X / p.Z;
			m.H32 = p.Y / p.Z;

			// Conjugation: input is shifted by −center, warped, then shifted back, so the step
			// above sees center-relative coordinates.
			m.TranslatePrepend(-centerX, -centerY);
			m.Translate(centerX, centerY);

			return m;
		}

		/// <summary>
		/// Same construction as CreateRectifyAt with the origin as center and no normalization; vp1
		/// and vp2 are used as homogeneous vectors.
		/// </summary>
		public static HomographyMatrix CreateRectify(Vector3D vp1, Vector3D vp2)
		{
			Vector3D p = Vector3D.CrossProduct(vp1, vp2);

			HomographyMatrix m;
            m = default(HomographyMatrix);
			m.SetMatrix(1, 0, 0, 1, 0, 0);
			m.H31 = p.X / p.Z;
			m.H32 = p.Y / p.Z;

			return m;
		}

		public static HomographyMatrix CreateRectify(Point vp1, Point vp2)
		{
			Vector3D p = Vector3D.CrossProduct(new Vector3D(vp1.X, vp1.Y, 1), new Vector3D(vp2.X, vp2.Y, 1));

			HomographyMatrix m;
            m = default(HomographyMatrix);
			m.SetMatrix(1, 0, 0, 1, 0, 0);
			m.H31 = p.X / p.Z;
			m.H32 = p.Y / p.Z;

			return m;
		}

		/// <summary>
		/// vp2 has w = 0, so p is the line through vp1 and the point at infinity in direction vp2.
		/// </summary>
		public static HomographyMatrix CreateRectify(Point vp1, Vector vp2)
		{
			Vector3D p = Vector3D.CrossProduct(new Vector3D(vp1.X, vp1.Y, 1), new Vector3D(vp2.X, vp2.Y, 0));

			HomographyMatrix m;
            m = default(HomographyMatrix);
			m.SetMatrix(1, 0, 0, 1, 0, 0);
			m.H31 = p.X / p.Z;
			m.H32 = p.Y / p.Z;

			return m;
		}

		public static HomographyMatrix CreateRectify(Vector vp1, Point vp2)
		{
			Vector3D p = Vector3D.CrossProduct(new Vector3D(vp1.X, vp1.Y, 0), new Vector3D(vp2.X, vp2.Y, 1));

			HomographyMatrix m;
            m = default(HomographyMatrix);
			m.SetMatrix(1, 0, 0, 1, 0, 0);
			m.H31 = p.X / p.Z;
			m.H32 = p.Y / p.Z;

			return m;
		}

		public static HomographyMatrix CreateScaling(double scaleX, double scaleY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(scaleX, 0, 0, scaleY, 0, 0);
			return result;
		}

		/// <summary>
		/// The offsets c − s*c keep the center fixed: with center (10, 0) and scaleX 2, offsetX is
		/// −10, and x = 10 maps to 2*10 − 10 = 10.
		/// </summary>
		public static HomographyMatrix CreateScaling(double scaleX, double scaleY, double centerX, double centerY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(scaleX, 0, 0, scaleY, centerX - scaleX * centerX, centerY - scaleY * centerY);
			return result;
		}

		/// <summary>
		/// angle in radians about the origin; unlike Rotate, no % 360 is applied.
		/// </summary>
		public static HomographyMatrix CreateRotationRadians(double angle)
		{
			return CreateRotationRadians(angle, 0, 0);
		}

		/// <summary>
		/// Degrees are converted without wrapping.
		/// </summary>
		public static HomographyMatrix CreateRotation(double angle)
		{
			return CreateRotationRadians(angle * DegreesToRadians, 0, 0);
		}

		/// <summary>
		/// Maps (x, y) to (x*cos − y*sin + offsetX, x*sin + y*cos + offsetY), so (1, 0) goes to
		/// (cos, sin). The offsets make the center fixed: cx*cos − cy*sin + cx*(1 − cos) + cy*sin =
		/// cx.
		/// </summary>
		public static HomographyMatrix CreateRotationRadians(double angle, double centerX, double centerY)
		{
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);
			double offsetX = centerX * (1 - cos) + centerY * sin;
			double offsetY = centerY * (1 - cos) - centerX * sin;

			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(cos, sin, -sin, cos, offsetX, offsetY);
			return result;
		}

		/// <summary>
		/// Maps (x, y) to (x + y*tan(skewX), x*tan(skewY) + y); for example, skewX = π/4 sends (0,
		/// 1) to (1, 1). Angles near ±π/2 make tan very large.
		/// </summary>
		public static HomographyMatrix CreateSkewRadians(double skewX, double skewY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, Math.Tan(skewY), Math.Tan(skewX), 1, 0, 0);
			return result;
		}

		/// <summary>
		/// Same skew conjugated by translations so (centerX, centerY) stays fixed.
		/// </summary>
		public static HomographyMatrix CreateSkewRadians(double skewX, double skewY, double centerX, double centerY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, Math.Tan(skewY), Math.Tan(skewX), 1, 0, 0);
			result.TranslatePrepend(-centerX, -centerY);
			result.Translate(centerX, centerY);
			return result;
		}

		/// <summary>
		/// Degree variants; the angles are converted without % wrapping.
		/// </summary>
		public static HomographyMatrix CreateSkew(double skewX, double skewY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, Math.Tan(skewY * DegreesToRadians), Math.Tan(skewX * DegreesToRadians), 1, 0, 0);
			return result;
		}

		public static HomographyMatrix CreateSkew(double skewX, double skewY, double centerX, double centerY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, Math.Tan(skewY * DegreesToRadians), Math.Tan(skewX * DegreesToRadians), 1, 0, 0);
			result.TranslatePrepend(-centerX, -centerY);
			result.Translate(centerX, centerY);
			return result;
		}

		public static HomographyMatrix CreateTranslation(double offsetX, double offsetY)
		{
			HomographyMatrix result;
            result = default(HomographyMatrix);
			result.SetMatrix(1, 0, 0, 1, offsetX, offsetY);
			return result;
		}

		/// <summary>
		/// Swaps rows and columns of the stored grid, so the M entries of the result equal the H
		/// entries of source.
		/// </summary>
		public static HomographyMatrix Transpose(HomographyMatrix source)
		{
			return new HomographyMatrix()
			{
				M11 = source.M11, M12 = source.M21, M13 = source.OffsetX,
				M21 = source.M12, M22 = source.M22, M23 = source.OffsetY,
				OffsetX = source.M13, OffsetY = source.M23, M33 = source.M33
			};
		}

		/// <summary>
		/// Axis-aligned box around the images of the four corners.
		/// </summary>
		public Rect GetPerspectiveBound(Rect rect)
		{
			return Transform(rect);
		}

		public Rect GetPerspectiveBound(Int32Rect rect)
		{
			Point topLeft = Transform(rect.TopLeft().AsPoint());
			Point topRight = Transform(rect.TopRight().AsPoint());
			Point bottomRight = Transform(rect.BottomRight().AsPoint());
			Point bottomLeft = Transform(rect.BottomLeft().AsPoint());

			// Min and max over the four mapped corners; for example, corner x values 3, 7, 5, 1
			// give l = 1, r = 7 and width 6.
			double l = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomRight.X, bottomLeft.X));
			double t = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomRight.Y, bottomLeft.Y));
			double r = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomRight.X, bottomLeft.X));
			double b = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomRight.Y, bottomLeft.Y));
			return new Rect(l, t, r - l, b - t);
		}

		/// <summary>
		/// Corners come back as top-left, top-right, bottom-right, bottom-left, the order
		/// CreateWarp(Int32Rect, …) pairs with its destination points.
		/// </summary>
		public Point[] GetPerspectiveQuad(Rect rect)
		{
			Point topLeft = Transform(rect.TopLeft);
			Point topRight = Transform(rect.TopRight);
			Point bottomRight = Transform(rect.BottomRight);
			Point bottomLeft = Transform(rect.BottomLeft);
			return new[] { topLeft, topRight, bottomRight, bottomLeft };
		}

		public Point[] GetPerspectiveQuad(Int32Rect rect)
		{
			Point topLeft = Transform(rect.TopLeft().AsPoint());
			Point topRight = Transform(rect.TopRight().AsPoint());
			Point bottomRight = Transform(rect.BottomRight().AsPoint());
			Point bottomLeft = Transform(rect.BottomLeft().AsPoint());
			return new[] { topLeft, topRight, bottomRight, bottomLeft };
		}

		/// <summary>
		/// A homography maps lines to lines, so when all corners keep a z of the same sign, the
		/// mapped edges run between the mapped corners and the corner box bounds the whole quad.
		/// </summary>
		public Rect Transform(Rect rect)
		{
			Point topLeft = Transform(rect.TopLeft);
			Point topRight = Transform(rect.TopRight);
			Point bottomRight = Transform(rect.BottomRight);
			Point bottomLeft = Transform(rect.BottomLeft);

			double l = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomRight.X, bottomLeft.X));
			double t = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomRight.Y, bottomLeft.Y));
			double r = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomRight.X, bottomLeft.X));
			double b = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomRight.Y, bottomLeft.Y));
			return new Rect(l, t, r - l, b - t);
		}

		/// <summary>
		/// Lifts the point to (x, y, 1), maps it and divides by the resulting z; a z of 0 yields
		/// infinite or NaN coordinates.
		/// </summary>
		public Point Transform(Point point)
		{
			double x = point.X;
			double y = point.Y;
			double z = 1;

			TransformPoint(ref x, ref y, ref z);

			return new Point(x / z, y / z);
		}

		/// <summary>
		/// Maps each entry in place as Transform(Point) does; a null list is ignored and an empty
		/// one is left unchanged.
		/// </summary>
		public void Transform(IList<Point> points)
		{
			if (points != null)
			{
				for (int i = 0; i < points.Count; i++)
				{
					double x = points[i].X;
					double y = points[i].Y;
					double z = 1;

					TransformPoint(ref x, ref y, ref z);

					points[i] = new Point(x / z, y / z);
				}
			}
		}

		/// <summary>
		/// Treats the Point3D as homogeneous (x, y, z) and returns the product without dividing by
		/// z.
		/// </summary>
		public Point3D Transform(Point3D point)
		{
			double x = point.X;
			double y = point.Y;
			double z = point.Z;

			TransformPoint(ref x, ref y, ref z);

			return new Point3D(x, y, z);
		}

		public void Transform(Point3D[] points)
		{
			if (points != null)
			{
				for (int i = 0; i < points.Length; i++)
				{
					double x = points[i].X;
					double y = points[i].Y;
					double z = points[i].Z;

					TransformPoint(ref x, ref y, ref z);

					points[i] = new Point3D(x, y, z);
				}
			}
		}

		/// <summary>
		/// Vectors get w = 0, so the translation row has no effect. The resulting z is discarded
		/// without division, so for a non-affine matrix only the linear part is applied.
		/// </summary>
		public Vector Transform(Vector vector)
		{
			double vx = vector.X;
			double vy = vector.Y;
			double vz = 0;

			MultiplyVector(ref vx, ref vy, ref vz);

			return new Vector(vx, vy);
		}

		public void Transform(Vector[] vectors)
		{
			if (vectors != null)
			{
				for (int i = 0; i < vectors.Length; i++)
				{
					double vx = vectors[i].X;
					double vy = vectors[i].Y;
					double vz = 0;

					MultiplyVector(ref vx, ref vy, ref vz);

					vectors[i] = new Vector(vx, vy);
				}
			}
		}

		/// <summary>
		/// Full homogeneous product, the same arithmetic as Transform(Point3D).
		/// </summary>
		public Vector3D Transform(Vector3D vector)
		{
			double vx = vector.X;
			double vy = vector.Y;
			double vz = vector.Z;

			MultiplyVector(ref vx, ref vy, ref vz);

			return new Vector3D(vx, vy, vz);
		}

		public void Transform(Vector3D[] vectors)
		{
			if (vectors != null)
			{
				for (int i = 0; i < vectors.Length; i++)
				{
					double vx = vectors[i].X;
					double vy = vectors[i].Y;
					double vz = vectors[i].Z;

					MultiplyVector(ref vx, ref vy, ref vz);

					vectors[i] = new Vector3D(vx, vy, vz);
				}
			}
		}

		/// <summary>
		/// Multiplies the row vector (x, y, z) by the matrix in place; the inputs are copied first
		/// because x and y are overwritten before z is computed.
		/// </summary>
		public void TransformPoint(ref double x, ref double y, ref double z)
		{
			double tx = x;
			double ty = y;
			double tz = z;

			x = tx * _m11 + ty * _m21 + tz * _offsetX;
			y = tx * _m12 + ty * _m22 + tz * _offsetY;
			z = tx * _m13 + ty * _m23 + tz * _m33;
		}

		/// <summary>
		/// Same arithmetic as TransformPoint, used by the Vector overloads.
		/// </summary>
		internal void MultiplyVector(ref double x, ref double y, ref double z)
		{
			double tx = x;
			double ty = y;
			double tz = z;
			x = tx * _m11 + ty * _m21 + tz * _offsetX;
			y = tx * _m12 + ty * _m22 + tz * _offsetY;
			z = tx * _m13 + ty * _m23 + tz * _m33;
		}

		public void SetIdentity()
		{
			_m11 = 1;  _m12 = 0;  _m13 = 0;
			_m21 = 0;  _m22 = 1;  _m23 = 0;
			_offsetX = 0;  _offsetY = 0;  _m33 = 1;
		}

		private void SetMatrix(double m11, double m12, double m13, double m21, double m22, double m23, double offsetX, double offsetY, double m33)
		{
			_m11 = m11;
			_m12 = m12;
			_m13 = m13;
			_m21 = m21;
			_m22 = m22;
			_m23 = m23;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_m33 = m33;
		}

		/// <summary>
		/// Affine setter: always writes _m13 = _m23 = 0 and _m33 = 1, the starting state every
		/// Create* method builds on.
		/// </summary>
		private void SetMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
		{
			_m11 = m11;
			_m12 = m12;
			_m13 = 0;
			_m21 = m21;
			_m22 = m22;
			_m23 = 0;
			_offsetX = offsetX;
			_offsetY = offsetY;
			_m33 = 1;
		}

		/// <summary>
		/// M properties expose the stored row-vector entries directly.
		/// </summary>
		public double M11
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m11; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m11 = value; }
		}

		public double M12
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m12; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m12 = value; }
		}

		public double M13
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m13; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m13 = value; }
		}

		public double M21
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m21; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m21 = value; }
		}

		public double M22
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m22; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m22 = value; }
		}

		public double M23
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m23; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m23 = value; }
		}

		public double OffsetX
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._offsetX; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._offsetX = value; }
		}

		public double OffsetY
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._offsetY; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._offsetY = value; }
		}

		public double M33
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m33; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m33 = value; }
		}

		/// <summary>
		/// H properties view the same storage as the column-vector matrix: Hrc is row r, column c
		/// of the transpose, so H21 is _m12 and H13 is the translation _offsetX.
		/// </summary>
		public double H11
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m11; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m11 = value; }
		}

		public double H21
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m12; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m12 = value; }
		}

		public double H31
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m13; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m13 = value; }
		}

		public double H12
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m21; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m21 = value; }
		}

		public double H22
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m22; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m22 = value; }
		}

		public double H32
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m23; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m23 = value; }
		}

		public double H13
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._offsetX; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._offsetX = value; }
		}

		public double H23
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._offsetY; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._offsetY = value; }
		}

		public double H33
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return this._m33; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { this._m33 = value; }
		}

		/// <summary>
		/// Exact == on each entry: a NaN entry makes a matrix unequal even to itself, unlike
		/// Equals.
		/// </summary>
		public static bool operator ==(HomographyMatrix matrix1, HomographyMatrix matrix2)
		{
			return matrix1.M11 == matrix2.M11 && matrix1.M12 == matrix2.M12
				&& matrix1.M13 == matrix2.M13 && matrix1.M21 == matrix2.M21
				&& matrix1.M22 == matrix2.M22 && matrix1.M23 == matrix2.M23
				&& matrix1.OffsetX == matrix2.OffsetX && matrix1.OffsetY == matrix2.OffsetY
				&& matrix1.M33 == matrix2.M33;
		}

		public static bool operator !=(HomographyMatrix matrix1, HomographyMatrix matrix2)
		{
			return !(matrix1 == matrix2);
		}

		/// <summary>
		/// double.Equals treats NaN as equal to NaN, so this can return true where == returns
		/// false.
		/// </summary>
		public static bool Equals(HomographyMatrix matrix1, HomographyMatrix matrix2)
		{
			if (matrix1.M11.Equals(matrix2.M11) && matrix1.M12.Equals(matrix2.M12)
				&& matrix1.M13.Equals(matrix2.M13) && matrix1.M21.Equals(matrix2.M21)
				&& matrix1.M22.Equals(matrix2.M22) && matrix1.M23.Equals(matrix2.M23)
				&& matrix1.OffsetX.Equals(matrix2.OffsetX) && matrix1.OffsetY.Equals(matrix2.OffsetY)
				&& matrix1.M33.Equals(matrix2.M33))
			{
				return true;
			}
			return false;
		}

		public override bool Equals(object o)
		{
			if (o == null || !(o is HomographyMatrix))
			{
				return false;
			}
			HomographyMatrix value = (HomographyMatrix)o;
			return Equals(this, value);
		}

		public bool Equals(HomographyMatrix value)
		{
			return Equals(this, value);
		}

		/// <summary>
		/// XOR of the entry hashes; since XOR ignores order, a matrix and its transpose hash the
		/// same.
		/// </summary>
		public override int GetHashCode()
		{
			return M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode()
				^ M21.GetHashCode() ^ M22.GetHashCode() ^ M23.GetHashCode()
				^ OffsetX.GetHashCode() ^ OffsetY.GetHashCode() ^ M33.GetHashCode();
		}

		public static HomographyMatrix Parse(string source)
		{
			if (source == "Identity")
			{
				return Identity;
			}

			CultureInfo cultureInfo = CultureInfo.InvariantCulture;
			TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, cultureInfo);
			string ax = tokenizerHelper.NextTokenRequired();
			HomographyMatrix result = new HomographyMatrix(
				Convert.ToDouble(ax, cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo),
				Convert.ToDouble(tokenizerHelper.NextTokenRequired(), cultureInfo));
			tokenizerHelper.LastTokenRequired();
			return result;
		}

		/// <summary>
		/// Exact test of the perspective column; a matrix that is affine only up to rounding takes
		/// the general path.
		/// </summary>
		public bool IsAffine
		{
			get { return _m13 == 0 && _m23 == 0 && _m33 == 1; }
		}

		/// <summary>
		/// Cofactor expansion along the first column (_m11, _m21, _offsetX), with a, b and c as the
		/// signed cofactors; TryInvert reuses the same formulas.
		/// </summary>
		public double Determinant
		{
			get
			{
				if (IsAffine)
				{
					return AffineDeterminant();
				}
				double a = _m12 * _m23 - _m22 * _m13;
				double b = _offsetY * _m13 - _m12 * _m33;
				double c = _m22 * _m33 - _offsetY * _m23;

				return _offsetX * a + _m21 * b + _m11 * c;
			}
		}

		internal double AffineDeterminant()
		{
			return _m11 * _m22 - _m12 * _m21;
		}

		/// <summary>
		/// Throws InvalidOperationException when TryInvert fails; the matrix is then left
		/// unchanged.
		/// </summary>
		public void Invert()
		{
			if (!TryInvert())
			{
				throw new InvalidOperationException("Matrix is not invertible");
			}
		}

		/// <summary>
		/// General inverse as adjugate over determinant. Every cofactor is computed before any
		/// field is written, because each formula reads the original entries. Returns false without
		/// writing anything when IsZero(determinant) holds.
		/// </summary>
		internal bool TryInvert()
		{
			if (IsAffine)
			{
				return TryInvertAffine();
			}
			double a = _m12 * _m23 - _m22 * _m13;
			double b = _offsetY * _m13 - _m12 * _m33;
			double c = _m22 * _m33 - _offsetY * _m23;
			double determinant = _offsetX * a + _m21 * b + _m11 * c;
			if (IsZero(determinant))
			{
				return false;
			}
			double num5 = _m21 * _m13 - _m11 * _m23;
			double num6 = _m11 * _m33 - _offsetX * _m13;
			double num7 = _offsetX * _m23 - _m21 * _m33;
			double num8 = _m11 * _m22 - _m21 * _m12;
			double num9 = _m11 * _offsetY - _offsetX * _m12;
			double num12 = _m21 * _offsetY - _offsetX * _m22;
			double co = num8;
			double oo2 = -num9;
			double oo3 = num12;
			double inverseDeterminant = 1 / determinant;
			_m11 = c * inverseDeterminant;
			_m12 = b * inverseDeterminant;
			_m13 = a * inverseDeterminant;
			_m21 = num7 * inverseDeterminant;
			_m22 = num6 * inverseDeterminant;
			_m23 = num5 * inverseDeterminant;
			_offsetX = oo3 * inverseDeterminant;
			_offsetY = oo2 * inverseDeterminant;
			_m33 = co * inverseDeterminant;
			return true;
		}

		/// <summary>
		/// 2×2 inverse plus the translation that undoes the offsets: a pure translation by (5, 3)
		/// yields offsets (−5, −3). All arguments are evaluated before SetMatrix writes, and the
		/// perspective column stays (0, 0, 1).
		/// </summary>
		internal bool TryInvertAffine()
		{
			double determinant = Determinant;
			if (IsZero(determinant))
			{
				return false;
			}
			double inverseDeterminant = 1 / determinant;
			SetMatrix(_m22 * inverseDeterminant, -_m12 * inverseDeterminant, -_m21 * inverseDeterminant, _m11 * inverseDeterminant,
				(_m21 * _offsetY - _offsetX * _m22) * inverseDeterminant,
				(_offsetX * _m12 - _m11 * _offsetY) * inverseDeterminant);
			return true;
		}

		/// <summary>
		/// Uses the same determinant and threshold as TryInvert, so it agrees with whether Invert
		/// throws.
		/// </summary>
		public bool HasInverse
		{
			get { return !IsZero(Determinant); }
		}

		/// <summary>
		/// Absolute threshold, independent of scale: a uniform affine scale of 0.001 has
		/// determinant 1e-6, below 1.1920929E-06, and counts as singular.
		/// </summary>
		private static bool IsZero(double d)
		{
			return Math.Abs(d) < 1.1920929E-06;
		}

		public override string ToString()
		{
			return ConvertToString(null, null);
		}

		public string ToString(IFormatProvider provider)
		{
			return ConvertToString(null, provider);
		}

		string IFormattable.ToString(string format, IFormatProvider provider)
		{
			return ConvertToString(format, provider);
		}

		/// <summary>
		/// Writes the word "Identity" for the identity so Parse can read it back. Otherwise it
		/// writes the nine entries in stored order, each with the given format, joined by the
		/// separator TokenizerHelper2 picks for the provider. Argument 0 is the separator, so the
		/// entries are arguments 1 to 9.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string ConvertToString(string format, IFormatProvider formatProvider)
		{
			if (IsIdentity)
			{
				return "Identity";
			}
			char numericListSeparator = TokenizerHelper2.GetNumericListSeparator(formatProvider);
			return string.Format(formatProvider,
				"{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}{0}{5:" + format + "}{0}{6:" + format + "}{0}{7:" + format + "}{0}{8:" + format + "}{0}{9:" + format + "}",
				numericListSeparator,
				_m11, _m12, _m13, _m21,
				_m22, _m23, _offsetX, _offsetY, _m33);
		}

		/// <summary>
		/// Row-major column-vector layout, read back by the double[,] constructor.
		/// </summary>
		public double[,] ToArray2D()
		{
			return new[,] {
				{ H11, H12, H13 },
				{ H21, H22, H23 },
				{ H31, H32, H33 }
			};
		}

		/// <summary>
		/// Passes the stored row-vector entries in field order, not the H order of ToArray,
		/// narrowed to float.
		/// </summary>
		public float3x3 ToFloat3x3()
		{
			return new float3x3((float)_m11, (float)_m12, (float)_m13, (float)_m21, (float)_m22, (float)_m23, (float)_offsetX, (float)_offsetY, (float)_m33);
		}

		/// <summary>
		/// Same order the double[] constructor reads, so new HomographyMatrix(m.ToArray())
		/// reproduces m, H33 included.
		/// </summary>
		public double[] ToArray()
		{
			return new double[] { H11, H12, H13, H21, H22, H23, H31, H32, H33 };
		}
	}
}
