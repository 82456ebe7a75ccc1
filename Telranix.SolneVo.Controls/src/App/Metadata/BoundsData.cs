/*
 * Plain value holding a position, a size, a depth and a native handle, copied whole on assignment.
 */
using System;

namespace App.Metadata;

internal struct BoundsData
{
	public int X;

	public int Y;

	public int Width;

	public int Height;

	public int Depth;

	public IntPtr Handle;
}
