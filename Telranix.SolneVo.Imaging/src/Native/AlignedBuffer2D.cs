using System;

namespace Telranix.SolneVo.Imaging.Memory
{
    public unsafe partial class AlignedBuffer2D
    {
        /// <summary>
        /// Allocates the rows described by ComputeBufferSize. Each row starts with the left border,
        /// rounded up to alignment bytes, so pixel (0, 0) of every row is aligned; Buffer points at
        /// pixel (0, 0), below the top border.
        /// </summary>
        public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment,
            int borderLeft, int borderTop, int borderRight, int borderBottom, bool addTrace = false)
            : base(ComputeBufferSize(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, borderLeft, borderTop, borderRight, borderBottom), alignment, addTrace)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _bytesPerPixel = bytesPerPixel;
            _tileWidth = widthAlignment;
            _tileHeight = heightAlignment;
            _borderLeft = borderLeft;
            _borderTop = borderTop;
            _borderRight = borderRight;
            _borderBottom = borderBottom;
            var leftBytes = Align(borderLeft * bytesPerPixel, alignment);
            _alignedBufferSize = Align(Align(pixelWidth + borderRight, widthAlignment) * bytesPerPixel, alignment) + leftBytes;
            _startOffset = borderTop * _alignedBufferSize + leftBytes;
        }

        public IntPtr Buffer => handle + _startOffset;
    }
}
