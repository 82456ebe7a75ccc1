/*
 * Native-layout block made of a version int, two Matrix3 fields and a long run of uint and ulong
 * counters.
 */
using System.Runtime.InteropServices;

namespace App.Metadata;

/// <summary>
/// Pack = 1 removes all padding, so a ulong that follows a uint or a Matrix3 can sit at an
/// unaligned offset. Inserting, reordering or resizing any field shifts the offset of every field
/// after it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct ExtendedStatistics
{
	public int Version;

	public Matrix3 Header;

	public ulong Total;

	public Matrix3 Footer;

	public ulong Used;

	public ulong Free;

	public uint Peak;

	public ulong Reads;

	public ulong Writes;

	public uint Flags;

	public ulong Bytes;

	public ulong Allocated;

	public uint Count;

	public ulong Limit;

	public uint Slots;

	public ulong Base;

	public uint Range;

	public ulong Offset;

	public uint Stride;

	public ulong Cursor;

	public ulong Mark;

	public ulong Span;

	public ulong Depth;

	public ulong Weight;

	public ulong Scale;

	public ulong Shift;

	public ulong Mask;

	public ulong Seed;

	public ulong Salt;

	public ulong Nonce;

	public ulong Hash;

	public ulong Checksum;

	public ulong Signature;

	public ulong Priority;

	public ulong Generation;

	public ulong Epoch;

	public ulong Sequence;

	public ulong Capacity;

	public ulong Limit2;

	public ulong Reserved;
}
