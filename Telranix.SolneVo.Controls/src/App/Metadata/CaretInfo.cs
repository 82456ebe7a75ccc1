/*
 * Pairs an unsigned offset with a ColorStyle value in one struct.
 */
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct CaretInfo
{
	public uint Offset;

	public ColorStyle Style;
}
