/*
 * Edge coordinates Left, Top, Right and Bottom stored as four ints.
 */
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct RectangleData
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;
}
