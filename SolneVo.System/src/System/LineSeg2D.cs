/*
 * Stores a 2D segment as its midpoint, a unit direction and a length, and rebuilds Start and End
 * from them on each read.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace System
{
	public struct LineSeg2D
	{
		public Point _center;
		public Vector _direction;
		public double _length;

		public LineSeg2D(Point point, Vector direction)
		{
			// direction is the full offset from point to the other end; it is scaled to unit
			// length only after its length is taken.
			_center = point + direction * 0.5;
			_length = direction.Length;
			_direction = direction / _length;
		}

		public LineSeg2D(double x1, double y1, double x2, double y2)
		{
			_center = new Point((x1 + x2) * 0.5, (y1 + y2) * 0.5);
			_direction = new Vector(x2 - x1, y2 - y1);
			_length = _direction.Length;
			// With equal endpoints the length is 0, so the division leaves the direction as NaN,
			// and Start and End become NaN as well.
			_direction /= _length;
		}

		public Point Start
		{ get { return _center - _direction * (_length * 0.5); } }

		public Point End
		{ get { return _center + _direction * (_length * 0.5); } }

		public Point Center
		{ get { return _center; } }

		public Vector Direction
		{ get { return _direction; } }

		public double Length
		{ get { return _length; } }

		/// <summary>
		/// Returns the cross product of the vectors Homography.ToVector3D gives for Start and End.
		/// </summary>
		public Vector3D ToVector3D() => Vector3D.CrossProduct(Homography.ToVector3D(Start), Homography.ToVector3D(End));
	}
}
