/*
 * Header record of int and short fields plus a TimeStamp, packed on 2-byte boundaries for the
 * native layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace App.Metadata;

[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct StreamHeader
{
	public int Tag;

	public int Reserved;

	public int Count;

	public short MajorVersion;

	public short MinorVersion;

	public TimeStamp Timestamp;

	public int Attributes;

	public int Level;

	public int Flags;

	public int Mode;

	public int Length;
}
