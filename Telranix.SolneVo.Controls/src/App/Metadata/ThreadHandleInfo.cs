/*
 * Pairs an unsigned 32-bit id with a native IntPtr handle.
 */
using System;
using System.Runtime.Versioning;

namespace App.Metadata;

internal struct ThreadHandleInfo
{
	public uint Id;

	public IntPtr Handle;
}
