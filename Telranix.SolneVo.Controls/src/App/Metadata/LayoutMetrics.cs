/*
 * Bundles an int count with six Point2D fields and seven SizeValue fields of layout data, all
 * copied together by value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct LayoutMetrics
{
	public int Count;

	public SizeValue Origin;

	public Point2D Margin;

	public Point2D Padding;

	public Point2D Border;

	public Point2D Offset;

	public Point2D Inset;

	public Point2D Outset;

	public SizeValue MinSize;

	public SizeValue MaxSize;

	public SizeValue Anchor;

	public SizeValue Pivot;

	public SizeValue Scale;

	public SizeValue Skew;
}
