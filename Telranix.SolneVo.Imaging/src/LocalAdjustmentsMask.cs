/*
 * Holds a grayscale selection mask for local adjustments in an 8- or 16-bit buffer, read and
 * written through raw row pointers at Buffer plus row times Stride. Whole-mask operations
 * (constant fills, inversion, filling from a bitmap channel, and union, exclusion or intersection
 * with one) rewrite the pixels, then reset the private flag set that records whether the mask is
 * constant, fully masked or fully unmasked, and finally raise MaskContentChanged. Operations that
 * read a BitmapSource lock the buffer, copy the pixels, mark the full area dirty and unlock it.
 * IsMask is true only when no flag is set, which is the state the channel-based fills leave.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging
{
	public partial class LocalAdjustmentsMask : BufferedBitmap
	{
		/// <summary>
		/// Reads one pixel with no bounds check: the row starts Buffer + y * Stride bytes in, and x
		/// then steps by one element, which is a byte at eight-bit depth and two bytes otherwise.
		/// </summary>
		public unsafe int Get(int x, int y)
		{
			int result;
			if (this.BitDepth == GrayBitDepth.EightBit)
			{
				result = (int)(*((byte*)IntPtr.Add(this.Buffer, (int)((uint)y * this.Stride)).ToPointer() + x));
			}
			else
			{
				result = (int)(*((ushort*)IntPtr.Add(this.Buffer, (int)((uint)y * this.Stride)).ToPointer() + x));
			}
			return result;
		}

		/// <summary>
		/// Writes to the same address Get reads, and value is truncated rather than clamped, so 300
		/// stored at eight-bit depth becomes 44. Flags and the change event are left untouched.
		/// </summary>
		public unsafe void Set(int x, int y, uint value)
		{
			if (this.BitDepth == GrayBitDepth.EightBit)
			{
				*((byte*)IntPtr.Add(this.Buffer, (int)((uint)y * this.Stride)).ToPointer() + x) = (byte)value;
			}
			else
			{
				*((ushort*)IntPtr.Add(this.Buffer, (int)((uint)y * this.Stride)).ToPointer() + x) = (ushort)value;
			}
		}

		public int Get(Int32Point pt)
		{
			return this.Get(pt.X, pt.Y);
		}

		public void Set(Int32Point pt, uint value)
		{
			this.Set(pt.X, pt.Y, value);
		}

		public event EventHandler MaskContentChanged;

		/// <summary>
		/// A mask built here starts flagged as constant and fully unmasked, and no pixels are
		/// written.
		/// </summary>
		internal LocalAdjustmentsMask()
		{
			this._flags = (BitmapFlags.IsAllUnmasked | BitmapFlags.IsConstant);
		}

		public LocalAdjustmentsMask(BitmapSource bitmapSource) : this(bitmapSource, Channel.Gray)
		{
		}

		public GrayBitDepth BitDepth
		{
			get
			{
				return this._bitDepth;
			}
		}

		/// <summary>
		/// Fill(1f) scales to the top value (255 or 65535), so a cleared mask holds the highest
		/// value rather than zero.
		/// </summary>
		public void Clear()
		{
			this.Fill(1f);
		}

		public void Fill(float value)
		{
			// The float is scaled to the format's range, clamped, then truncated, so 0.5 gives 127
			// at eight bits and 32767 at sixteen. After every row is written, zero sets fully
			// unmasked, Max sets fully masked, and any other value sets only constant.
			if (this.Format.Is16Bit())
			{
				ushort color = (ushort)FloatExtensions.Clamp(value * 65535f, 0f, 65535f);
				this.ForEachRow(delegate(BitmapRowData row)
				{
					ushort[] pixels = (ushort[])row.Pixels;
					for (int i = 0; i < this.PixelWidth; i++)
					{
						pixels[i] = color;
					}
				}, BitmapRowAccess.Write);
				if (color == 0)
				{
					this._flags = (BitmapFlags.IsAllUnmasked | BitmapFlags.IsConstant);
				}
				else if (color == this.Max)
				{
					this._flags = (BitmapFlags.IsAllMasked | BitmapFlags.IsConstant);
				}
				else
				{
					this._flags = BitmapFlags.IsConstant;
				}
			}
			else
			{
				byte color = (byte)FloatExtensions.Clamp(value * 255f, 0f, 255f);
				this.ForEachRow(delegate(BitmapRowData row)
				{
					byte[] pixels = (byte[])row.Pixels;
					for (int i = 0; i < this.PixelWidth; i++)
					{
						pixels[i] = color;
					}
				}, BitmapRowAccess.Write);
				if (color == 0)
				{
					this._flags = (BitmapFlags.IsAllUnmasked | BitmapFlags.IsConstant);
				}
				else if (color == this.Max)
				{
					this._flags = (BitmapFlags.IsAllMasked | BitmapFlags.IsConstant);
				}
				else
				{
					this._flags = BitmapFlags.IsConstant;
				}
			}
			this.RaiseMaskContentChanged();
		}

		private IntPtr GetPtrFromRow(int row)
		{
			return IntPtr.Add(this.Buffer, (int)((uint)row * this.Stride));
		}

		/// <summary>
		/// Replaces each pixel p with Max - p, so 200 becomes 55 when Max is 255.
		/// </summary>
		public unsafe void Invert()
		{
			if (this.BitDepth == GrayBitDepth.EightBit)
			{
				for (int i = 0; i < this.PixelHeight; i++)
				{
					byte* row = (byte*)this.GetPtrFromRow(i).ToPointer();
					for (int j = 0; j < this.PixelWidth; j++)
					{
						row[j] = (byte)(this.Max - row[j]);
					}
				}
			}
			else
			{
				if (this.BitDepth == GrayBitDepth.SixteenBit)
				{
					for (int k = 0; k < this.PixelHeight; k++)
					{
						ushort* row = (ushort*)this.GetPtrFromRow(k).ToPointer();
						for (int l = 0; l < this.PixelWidth; l++)
						{
							row[l] = (ushort)(this.Max - row[l]);
						}
					}
				}
			}
			// Inversion swaps the fully masked and fully unmasked states, and a constant mask
			// stays constant, so IsConstant is kept as it is.
			if (this.IsAllMasked)
			{
				this.IsAllMasked = false;
				this.IsAllUnmasked = true;
			}
			else
			{
				if (this.IsAllUnmasked)
				{
					this.IsAllUnmasked = false;
					this.IsAllMasked = true;
				}
			}
			this.RaiseMaskContentChanged();
		}

		/// <summary>
		/// Stamps value into this mask wherever the other mask's pixel is at least 128, with the
		/// other mask's origin placed at (i, j). Stamp pixels that fall outside this mask are
		/// skipped, so negative offsets are allowed.
		/// </summary>
		public void Fill(int i, int j, uint value, LocalAdjustmentsMask mask)
		{
			for (int k = 0; k < mask.PixelHeight; k++)
			{
				for (int l = 0; l < mask.PixelWidth; l++)
				{
					if (k + j >= 0 && k + j < this.PixelHeight && l + i >= 0 && l + i < this.PixelWidth && mask.Get(l, k) >= 128)
					{
						this.Set(l + i, k + j, value);
					}
				}
			}
		}

		/// <summary>
		/// Every byte of the buffer gets the low byte of value, while the flag test compares the
		/// full value with Max. At eight-bit depth, 255 fills with 255 and sets fully masked.
		/// </summary>
		public void Fill(int value)
		{
			Telranix.SolneVo.Imaging.Memory.MemoryUtil.FillMemory(this.Buffer, this.BufferSize(2), (byte)value);
			if (value == 0)
			{
				this._flags = (BitmapFlags.IsAllUnmasked | BitmapFlags.IsConstant);
			}
			else
			{
				if ((long)value == (long)((ulong)this.Max))
				{
					this._flags = (BitmapFlags.IsAllMasked | BitmapFlags.IsConstant);
				}
				else
				{
					this._flags = BitmapFlags.IsConstant;
				}
			}
			this.RaiseMaskContentChanged();
		}

		public void Fill(BitmapSource bitmapSource, Channel channel)
		{
			// A source whose bit depth differs from the mask's is converted to Rgba64 for
			// sixteen-bit masks and to Bgra32 otherwise, so that the channel copy reads samples of
			// the matching size.
			if (this._bitDepth != bitmapSource.Format.BitDepth())
			{
				bitmapSource = new FormatConvertedBitmap(bitmapSource, (this._bitDepth == GrayBitDepth.SixteenBit) ? PixelFormats.Rgba64 : PixelFormats.Bgra32, null, 0.5);
			}
			this.Lock();
			bitmapSource.CopyChannelPixels(channel, this.Buffer, this.BufferSize(2), this.BufferStride());
			this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
			this.Unlock();
			// Arbitrary channel content has no known state, so all flags are cleared and IsMask
			// becomes true.
			this._flags = BitmapFlags.None;
			this.RaiseMaskContentChanged();
		}

		public unsafe void FillUnion(BitmapSource bitmapSource, Channel channel)
		{
			// The clone serves only as a scratch buffer of the same size and stride, which
			// receives the source channel before the two are combined.
			LocalAdjustmentsMask sourceMask = this.Clone() as LocalAdjustmentsMask;
			sourceMask.Lock();
			this.Lock();
			bitmapSource.CopyChannelPixels(channel, sourceMask.Buffer, this.BufferSize(2), this.BufferStride());
			byte* dst = (byte*)this.Buffer.ToPointer();
			byte* src = (byte*)sourceMask.Buffer.ToPointer();
			int remaining = this.PixelWidth * this.PixelHeight;
			// Walks PixelWidth * PixelHeight bytes from the start of both buffers and adds with
			// saturation, so 200 + 100 stores 255.
			while (remaining-- > 0)
			{
				*dst = (byte)Math.Min(255, *dst + *src);
				dst++;
				src++;
			}
			this._flags = BitmapFlags.None;
			this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
			sourceMask.Unlock();
			this.Unlock();
			this.RaiseMaskContentChanged();
		}

		public unsafe void FillExclude(BitmapSource bitmapSource, Channel channel)
		{
			LocalAdjustmentsMask sourceMask = this.Clone() as LocalAdjustmentsMask;
			sourceMask.Lock();
			this.Lock();
			bitmapSource.CopyChannelPixels(channel, sourceMask.Buffer, this.BufferSize(2), this.BufferStride());
			byte* dst = (byte*)this.Buffer.ToPointer();
			byte* src = (byte*)sourceMask.Buffer.ToPointer();
			int remaining = this.PixelWidth * this.PixelHeight;
			// Subtracts with a floor at zero, so 100 - 200 stores 0.
			while (remaining-- > 0)
			{
				*dst = (byte)Math.Max(0, *dst - *src);
				dst++;
				src++;
			}
			this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
			sourceMask.Unlock();
			this.Unlock();
			this._flags = BitmapFlags.None;
			this.RaiseMaskContentChanged();
		}

		public unsafe void FillIntersect(BitmapSource bitmapSource, Channel channel)
		{
			LocalAdjustmentsMask sourceMask = this.Clone() as LocalAdjustmentsMask;
			sourceMask.Lock();
			this.Lock();
			bitmapSource.CopyChannelPixels(channel, sourceMask.Buffer, this.BufferSize(2), this.BufferStride());
			byte* dst = (byte*)this.Buffer.ToPointer();
			byte* src = (byte*)sourceMask.Buffer.ToPointer();
			int remaining = this.PixelWidth * this.PixelHeight;
			// Multiplies the normalized values: 128 * 128 / 255 is about 64.25 and stores 64, and
			// a zero in either buffer stores zero.
			while (remaining-- > 0)
			{
				*dst = (byte)Math.Max(0.0, (double)(*dst) * (double)(*src) / 255.0);
				dst++;
				src++;
			}
			this.AddDirtyRect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight));
			sourceMask.Unlock();
			this.Unlock();
			this._flags = BitmapFlags.None;
			this.RaiseMaskContentChanged();
		}

		private void UpdateFlags(BitmapFlags flag, bool value)
		{
			if (value)
			{
				this._flags |= flag;
			}
			else
			{
				this._flags &= ~flag;
			}
		}

		public bool IsMask
		{
			get
			{
				return this._flags == BitmapFlags.None;
			}
		}

		public bool IsAllUnmasked
		{
			get
			{
				return (this._flags & BitmapFlags.IsAllUnmasked) > BitmapFlags.None;
			}
			private set
			{
				this.UpdateFlags(BitmapFlags.IsAllUnmasked, value);
			}
		}

		public bool IsAllMasked
		{
			get
			{
				return (this._flags & BitmapFlags.IsAllMasked) > BitmapFlags.None;
			}
			private set
			{
				this.UpdateFlags(BitmapFlags.IsAllMasked, value);
			}
		}

		public bool IsConstant
		{
			get
			{
				return (this._flags & BitmapFlags.IsConstant) > BitmapFlags.None;
			}
			private set
			{
				this.UpdateFlags(BitmapFlags.IsConstant, value);
			}
		}

		public void RaiseMaskContentChanged()
		{
			// The delegate is copied first so that a handler removed between the null test and the
			// call cannot cause a call on null.
			EventHandler maskContentChanged = this.MaskContentChanged;
			if (maskContentChanged != null)
			{
				maskContentChanged(this, EventArgs.Empty);
			}
		}

		protected override void CopyCore(CustomBitmap original, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(original, useCurrentValue, willBeFrozen);
		}

		public new LocalAdjustmentsMask Clone()
		{
			return (LocalAdjustmentsMask)base.Clone();
		}

		public new LocalAdjustmentsMask CloneCurrentValue()
		{
			return (LocalAdjustmentsMask)base.CloneCurrentValue();
		}

		private GrayBitDepth _bitDepth;

		internal uint Max;

		internal uint Size;

		private LocalAdjustmentsMask.BitmapFlags _flags;

		[Flags]
		private enum BitmapFlags
		{
			None = 0,
			IsAllUnmasked = 1,
			IsAllMasked = 2,
			IsConstant = 4
		}
	}
}
