/*
 * Holds a DataHeader state, an int width and offset, and a uint color.
 */
using System;

namespace App.Metadata;

internal struct ViewportInfo
{
    public DataHeader State;

    public int Width;

    public uint GradientColor;

    public int Offset;
}
