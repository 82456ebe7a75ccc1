/*
 * Describes a float image as a raw buffer plus width, height, channel count and row stride. One
 * constructor allocates aligned memory and keeps it, while the other wraps a buffer and stride
 * supplied by the caller.
 */
using System;
using System.ComponentModel.Design;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging
{
	public class imagef
	{
		public IntPtr Buffer
		{
			get
			{
				return this._buffer;
			}
			set
			{
				this._buffer = value;
			}
		}

		public int BufferSize
		{
			get
			{
				return this._bufferSize;
			}
			set
			{
				this._bufferSize = value;
			}
		}

		public int Stride
		{
			get
			{
				return this._stride;
			}
			set
			{
				this._stride = value;
			}
		}

		public int BytesPerPixel
		{
			get
			{
				return this._bytesPerPixel;
			}
			set
			{
				this._bytesPerPixel = value;
			}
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

		public int Channels
		{
			get
			{
				return this._channels;
			}
			set
			{
				this._channels = value;
			}
		}

		public int Alignment
		{
			get
			{
				return this._alignment;
			}
			set
			{
				this._alignment = value;
			}
		}

		public imagef(int width, int height, int channels, int alignment = 16)
		{
			this.Width = width;
			this.Height = height;
			this.Channels = channels;
			this.Alignment = alignment;
			// Each channel takes four bytes.
			this.BytesPerPixel = this.Channels * 4;
			// Row bytes round up to a multiple of alignment: width 10 with 3 channels is 120
			// bytes, and with alignment 16 the stride becomes 128.
			this.Stride = (this.Width * this.BytesPerPixel + alignment - 1) / alignment * alignment;
			this.BufferSize = this.Height * this.Stride;
			this._mem = new AlignedMemory(this.BufferSize, alignment, false);
			this.Buffer = this._mem.DangerousGetHandle();
		}

		/// <summary>
		/// Wraps existing memory: BufferSize and Alignment stay zero and nothing is allocated, so
		/// the caller must keep the buffer alive for as long as it is used.
		/// </summary>
		public imagef(int width, int height, int channels, IntPtr buffer, int stride)
		{
			this.Width = width;
			this.Height = height;
			this.Channels = channels;
			this.BytesPerPixel = this.Channels * 4;
			this.Stride = stride;
			this.Buffer = buffer;
		}

		private AlignedMemory _mem;

		private IntPtr _buffer;

		private int _bufferSize;

		private int _stride;

		private int _bytesPerPixel;

		private int _width;

		private int _height;

		private int _channels;

		private int _alignment;
	}
}
