using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// A 4x4 single-precision matrix, row after row, as the native SSE library's transforms take it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct XMMatrixF
{
    public float M11, M12, M13, M14;
    public float M21, M22, M23, M24;
    public float M31, M32, M33, M34;
    public float M41, M42, M43, M44;
}
