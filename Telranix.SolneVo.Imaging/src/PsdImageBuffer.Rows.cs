using System;

namespace Telranix.SolneVo.Imaging
{
    public sealed partial class PsdImageBuffer
    {
        /// <summary>
        /// Address of sample x of a row in a plane; no bounds check is made.
        /// </summary>
        public IntPtr BufferAt(int plane, int row, int x)
        {
            return Buffer + plane * _planeStep + row * _rowStep + x * _pixelSize;
        }

        /// <summary>
        /// The bytes of one row of a plane, without the row padding.
        /// </summary>
        public unsafe Span<byte> GetRowSpan(int plane, int row)
        {
            return new Span<byte>((void*)BufferAt(plane, row, 0), _rowSize);
        }
    }
}
