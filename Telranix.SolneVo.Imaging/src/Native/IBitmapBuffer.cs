using System;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// A block of pixel memory: the start address, its size in bytes and the distance between rows.
/// </summary>
public interface IBitmapBuffer
{
    IntPtr Buffer { get; }

    int BufferSize { get; }

    int Stride { get; }
}
