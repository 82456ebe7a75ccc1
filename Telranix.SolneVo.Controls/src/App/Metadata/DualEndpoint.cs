/*
 * Holds two PointF values, each with its own one-byte kind tag.
 */
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct DualEndpoint
{
	public PointF Primary;

	public byte PrimaryKind;

	public byte SecondaryKind;

	public PointF Secondary;
}
