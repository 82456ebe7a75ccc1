/*
 * Homogeneous-coordinate helpers; VanishingLine lifts two points to Z = 1 and takes their cross
 * product.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace System;

public static class PerspectiveHelper
{
	public static Point3D ToHomogeneous(this Point p) => new Point3D(p.X, p.Y, 1.0);

	public static Point FromHomogeneous(this Point3D p) => new Point(p.X / p.Z, p.Y / p.Z);

	public static Vector3D VanishingLine(Point vp1, Point vp2) => VanishingLine(vp1.ToHomogeneous(), vp2.ToHomogeneous());

	/// <summary>
	/// Result (a, b, c) holds a*x + b*y + c = 0 at both points.
	/// </summary>
	public static Vector3D VanishingLine(Point3D vp1, Point3D vp2) => Vector3D.CrossProduct((Vector3D)vp1, (Vector3D)vp2);
}
