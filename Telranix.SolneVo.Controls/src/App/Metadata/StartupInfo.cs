/*
 * Unicode-marshaled startup record that starts with an int Size, followed by handles, flags, two
 * string pointers and an extra pointer.
 */
using System.Runtime.InteropServices;

namespace App.Metadata;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct StartupInfo
{
    public int Size;

    public WindowHandle WindowHandle;

    public StringHandle StringHandle;

    public int Reserved;

    public int Flags;

    public nint Handle1;

    public nint Handle2;

    public nint Handle3;

    public nint Handle4;

    /// <summary>
    /// Marshaled as a pointer to a null-terminated UTF-16 string, not as inline characters.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string Title;

    [MarshalAs(UnmanagedType.LPWStr)]
    public string Description;

    public nint Extra;
}
