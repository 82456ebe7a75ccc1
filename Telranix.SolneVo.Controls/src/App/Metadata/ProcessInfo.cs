/*
 * Unicode-marshaled launch record with native handles, int settings, a GuidValue, two string
 * pointers and CreationFlags.
 */
using System.Runtime.InteropServices;

namespace App.Metadata;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ProcessInfo
{
    public nint Handle;

    public nint Mask;

    public nint Parent;

    public nint Instance;

    public int Show;

    public int Hotkey;

    public int Width;

    public int Height;

    public GuidValue Flags;

    /// <summary>
    /// LPWStr marshals this as a pointer to a separate, null-terminated UTF-16 buffer, so the
    /// struct itself holds only the pointer.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string FilePath;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Parameters;

    public CreationFlags Creation;
}
