/*
 * Unicode-marshaled font description with five int metrics, eight byte options and a 32-character
 * inline face name.
 */
using System.Runtime.InteropServices;

namespace App.Metadata;

[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct FontDescriptor
{
    public int Height;

    public int CharWidth;

    public int Escapement;

    public int Orientation;

    public int Weight;

    /// <summary>
    /// IsItalic, IsUnderlined and IsStrikeOut are bytes, not bool, so each takes one byte in the
    /// native layout instead of bool's default four-byte marshaling.
    /// </summary>
    public byte IsItalic;

    public byte IsUnderlined;

    public byte IsStrikeOut;

    public byte CharSet;

    public byte OutputPrecision;

    public byte ClipPrecision;

    public byte Quality;

    public byte PitchAndFamily;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string FaceName;
}
