/*
 * Holds a width, a height and an AlignedBuffer2D created for that size, with Stride and BufferSize
 * read from the buffer once in the constructor. The Width and Height setters only change the
 * stored numbers, not the buffer, so Stride and BufferSize always describe the size the buffer was
 * created with.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class Mask
    {
        private AlignedBuffer2D _alignedBuffer;
        private int _width;
        private int _height;
        private int _stride;
        private int _bufferSize;

        public Mask(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this._alignedBuffer = new AlignedBuffer2D(width, height, 1, 16, 4, 1, false);
            this.Stride = this._alignedBuffer.Stride;
            this.BufferSize = this._alignedBuffer.ByteLength;
        }

        public int Width
        {
            get
            {
                return this._width;
            }

            set
            {
                this._width = value;
            }
        }

        public int Height
        {
            get
            {
                return this._height;
            }

            set
            {
                this._height = value;
            }
        }

        public IntPtr Buffer
        {
            get
            {
                // A raw pointer into the aligned buffer; rows should be stepped by Stride, not
                // Width.
                return this._alignedBuffer.DangerousGetHandle();
            }
        }

        public int Stride
        {
            get
            {
                return this._stride;
            }

            private set
            {
                this._stride = value;
            }
        }

        public int BufferSize
        {
            get
            {
                return this._bufferSize;
            }

            private set
            {
                this._bufferSize = value;
            }
        }
    }
}
