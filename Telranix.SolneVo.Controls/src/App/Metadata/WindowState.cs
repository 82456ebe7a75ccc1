/*
 * Window snapshot holding a kind, a native handle, an int position, a SizeValue extent and a
 * visibility flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct WindowState
{
	public int Kind;

	public IntPtr Handle;

	public int X;

	public int Y;

	public SizeValue Extent;

	public bool IsVisible;
}
