/*
 * Unicode record, packed to 8 bytes, holding a FileTime, two 32-bit halves, a native-sized field,
 * an inline name and a ProcessId.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Metadata;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8)]
internal struct FileEntryInfo
{
    public FileTime Attributes;

    public uint SizeLow;

    public uint SizeHigh;

    public nint Reserved;

    /// <summary>
    /// Marshaled inline as a fixed buffer of 260 UTF-16 characters, because CharSet is Unicode.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string FileName;

    public ProcessId Created;
}
