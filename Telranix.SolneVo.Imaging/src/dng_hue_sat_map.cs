using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

using Microsoft.Win32.SafeHandles;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
	/// <summary>
	/// Native hue/sat/val map.
	/// 
	/// from http://www.adobe.com/products/dng/pdfs/dng_spec_1_5_0_0.pdf 
	/// 6.2.3 ProfileHueSatMapData Tags:
	/// 
	/// Encodes a three-dimensional table used for color transforms. The table is stored in the tag as sample counts (three
	/// 32-bit integers) followed the HueDivisions × SatDivisions × ValDivisions HSBModify structures, arranged so that the
	/// hue varies most rapidly and the value varies most slowly (increasing order of importance),
	/// followed by the SatDivisions × ValDivisions Samples4Shorts (if present; required for ProfileHueSatMapData2 and ProfileHueSatMapData3 only).
	/// As with counts, the SatDivision samples with a given hue/value table entry are stored clockwise on the conical surface, starting
	/// at sample 0, which lies towards the positive reds.
	///
	/// The result is a table of HSBModify structures, each of which encodes two changes (shifting the hue, and scaling the
	/// saturation and brightness) to be applied to any combination of input hue, saturation, and brightness. That is, each entry
	/// describes a correction to be directly applied to an input pixel of a certain hue, saturation, and brightness, without any
	/// interpolation. To transform input pixel values (having a specific hue, saturation, and brightness) that do not precisely
	/// match any of the HSB entries table, three things are done:
	///
	///	1.	Find the eight HSB table entries that lie nearest the indicated input hue, saturation,
	///		and brightness - the corners of a cube in HSB space, with faces parallel to the hue,
	///		saturation, and brightness axes.
	///
	///	2.	Apply the HueShift, SaturationScale, and ValueScale corrections from indicated
	///		table entry to compute an intermediate RGB value for each of the eight corners of a cube, forming eight RGB values.
	///
	///	3.	Interpolate among the resulting eight intermediate RGB values to compute a
	///		final output NewPixel value.
	///
	/// The specific symbology generally used in this document for hue/saturation/value-adjusting color transforms is:
	///	1.	Input pixel value - InPixelR, InPixelG, InPixelB
	///	2.	Intermediate corner- or interpolated-pixel value - RGB tensor [ 1 0 0 ]
	///	3.	Final pixel value - OutPixelR, OutPixelG, OutPixelB
	/// With r, g, and b the input pixel value in its original coordinates, with each component
	/// normalized to the range [0,1] (Inf . r, g, b . 1), this processing step converts it into the analogous hue, saturation, and
	/// brightness values h, s, and b. Like r, g, and b, each of these values varies in the range [0,1] (Inf. h, s, b . 1). Hue h
	/// can be thought of as as 6 × a normalized angle around the brightness axis, h = 0.0 corresponding to red, h = 0.16666667
	/// corresponding to yellow, h = 0.50 corresponding to cyan, and so forth, with 1.0 and 0.0 both at red again. Saturation s
	/// represents the radial distance from the brightness axis, s = 0.0 at the axis to s = 1.0 at the most saturated. Brightness b
	/// represents the vertical position along brightness axis, b = 0.0 at the bottom to b = 1.0 at the top.
	///
	/// The three HSBModify coefficients represent the shift in hue and the scale factor for saturation and brightness. ValueDelta
	/// and SatScale lie in the range [, ). HueDelta lies in [, ), so that hue shifts that would overflow a 360° wrap are
	/// possible. For increasing UnshiftedHue values, convert them to yRGB, using the SetHue placeholder routine, and
	/// then back to HSB for processing.
	/// </summary>
	public class dng_hue_sat_map : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Three floats, 12 bytes. The allocation size and pointer arithmetic assume exactly this
		/// layout.
		/// </summary>
		public struct HSBModify
		{
			public float fHueShift;
			public float fSatScale;
			public float fValScale;
			public HSBModify(float h, float s, float v)
			{
				fHueShift = h;
				fSatScale = s;
				fValScale = v;
			}
		}

		/// <summary>
		/// Memory from _aligned_malloc must be released with _aligned_free, which ReleaseHandle
		/// does.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint = "_aligned_malloc", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr AlignedMalloc(IntPtr size, IntPtr alignment);

		[DllImport("msvcrt.dll", EntryPoint = "_aligned_free", SetLastError = false, CallingConvention = CallingConvention.Cdecl)]
		public static extern void AlignedFree(IntPtr memblock);

		[DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory", SetLastError = true)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static extern void RtlZeroMemory(IntPtr p0, UIntPtr p1);

		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static extern void RtlMoveMemory(IntPtr p0, IntPtr p1, UIntPtr p2);



		private uint _fHueDivisions;
		public uint fHueDivisions
		{
			get => _fHueDivisions;
            private set => _fHueDivisions = value;
        }

		private uint _fSatDivisions;
		public uint fSatDivisions
		{
			get => _fSatDivisions;
            private set => _fSatDivisions = value;
        }


		private uint _fValDivisions;
		public uint fValDivisions
		{
			get => _fValDivisions;
            private set => _fValDivisions = value;
        }


		private uint _fHueStep;
		public uint fHueStep
		{
			get => _fHueStep;
            private set => _fHueStep = value;
        }

		private uint _fValStep;
		public uint fValStep
		{
			get => _fValStep;
            private set => _fValStep = value;
        }

        /// <summary>
        /// This returns the raw block address, which is valid only until the map is released.
        /// </summary>
        public static implicit operator IntPtr(dng_hue_sat_map map) => map.fDeltas;

        public IntPtr fDeltas => base.DangerousGetHandle();

        // dng_hue_sat_map ctor
        public dng_hue_sat_map(uint hueDivisions, uint satDivisions, uint valDivisions = 1)
			: base(true)
		{
			// default 1 value divisions
			if (valDivisions == 0) // sanitize invalid 0 input
				valDivisions = 1;
			
			// The divisions must be set before DeltasCount sizes the block. Zero hue or sat
			// divisions give an empty table on which every Get/SetDelta throws.
			fHueDivisions = hueDivisions;
			fSatDivisions = satDivisions;
			fValDivisions = valDivisions;
			fHueStep = satDivisions;
			// In memory saturation varies fastest, then hue, then value. With 6 hue and 4 sat
			// divisions, fValStep is 24 entries.
			fValStep = hueDivisions * fHueStep;

			// allocate and clear delta matrix
			uint allocSize = DeltasCount * 3 * /*sizeof(float)*/4;
			// Each entry is 12 bytes, so 6 × 4 × 1 entries need 288 bytes.
			IntPtr ptr = AlignedMalloc(new IntPtr(allocSize), new IntPtr(64));
			if (ptr == IntPtr.Zero)
				throw new OutOfMemoryException(string.Format("AlignedMalloc({0}) failed in dng_hue_sat_map ctor", allocSize));
			// From here on the SafeHandle owns the block. The zeroing that follows leaves every
			// unset entry with scale 0, not a neutral 1.
			SetHandle(ptr);

			// clear delta matrix
			RtlZeroMemory(ptr, new UIntPtr(allocSize));

		}

		// dng_hue_sat_map copy ctor
		public dng_hue_sat_map(dng_hue_sat_map src)
			: base(true)
		{
			// copy the properties
			fHueDivisions = src.fHueDivisions;
			fSatDivisions = src.fSatDivisions;
			fValDivisions = src.fValDivisions;
			fHueStep = src.fHueStep;
			fValStep = src.fValStep;

			// allocate and copy delta matrix
			uint allocSize = DeltasCount * 3 * /*sizeof(float)*/4;
			// The copy gets its own block of the same size, so later edits to either map do not
			// affect the other.
			IntPtr ptr = AlignedMalloc(new IntPtr(allocSize), new IntPtr(64));
			if (ptr == IntPtr.Zero)
				throw new OutOfMemoryException(string.Format("AlignedMalloc({0}) failed in dng_hue_sat_map ctor", allocSize));

			SetHandle(ptr);
			RtlMoveMemory(ptr, src.fDeltas, new UIntPtr(allocSize));

		}

		protected override bool ReleaseHandle()
		{
			AlignedFree(handle);
            // With the dimensions zeroed, every later bounds check fails, since no unsigned index
            // is below 0.
            fHueDivisions = fSatDivisions = fValDivisions = fHueStep = fValStep = 0;             
			return true;
		}

		public unsafe dng_hue_sat_map.HSBModify GetDelta(uint hueDiv, uint satDiv, uint valDiv)
		{
			if (IsInvalid)
			{
                throw new InvalidOperationException("Bad parameters to dng_hue_sat_map::GetDelta");
			}
			if ((hueDiv >= fHueDivisions ||
				satDiv >= fSatDivisions ||
				valDiv >= fValDivisions))
			{
                throw new ArgumentOutOfRangeException("Bad parameters to dng_hue_sat_map::GetDelta");
			}

			// The offset counts entries, not bytes; the pointer cast scales it by 12. For example,
			// hue 2, sat 3, val 0 with 4 sat divisions is entry 11, at byte 132.
			uint offset = (valDiv * fValStep) +
								(hueDiv * fHueStep) +
								satDiv;
			HSBModify* pTable = (HSBModify*)fDeltas + offset;

			return *pTable;
		}

		public unsafe void SetDelta(uint hueDiv, uint satDiv, uint valDiv, dng_hue_sat_map.HSBModify modify)
		{

			if (IsInvalid)
			{
                throw new InvalidOperationException("Bad parameters to dng_hue_sat_map::GetDelta");
			}
			if ((hueDiv >= fHueDivisions ||
				 satDiv >= fSatDivisions ||
				 valDiv >= fValDivisions))
			{
				throw new System.ArgumentOutOfRangeException("Bad parameters to dng_hue_sat_map::GetDelta");
			}

			uint offset = (valDiv * fValStep) +
									(hueDiv * fHueStep) +
									 satDiv;

			// Entries at sat 0 are always stored with value scale 1.
			if (satDiv == 0 && modify.fValScale != 1.0f)
			{
				modify.fValScale = 1.0f;
			}

			HSBModify* pTable = (HSBModify*)fDeltas + offset;

			*pTable = modify;


			// A fresh table holds value scale 0 at sat 0, so the first write to sat 1 copies its
			// hue shift and sat scale into the sat-0 entry, with value scale 1. After that the
			// sat-0 entry holds 1 and later sat-1 writes leave it alone. The nested call writes
			// sat 0, so it does not recurse further.
			if (satDiv == 1)
			{
				dng_hue_sat_map.HSBModify temp = GetDelta(hueDiv, 0, valDiv);

				if (temp.fValScale != 1.0f)
				{
					temp.fHueShift = modify.fHueShift;
					temp.fSatScale = modify.fSatScale;
					temp.fValScale = 1.0f;

					SetDelta(hueDiv, 0, valDiv, temp);
				}
			}

		}

		public uint DeltasCount => fValDivisions * fHueDivisions * fSatDivisions;

		/// <summary>
		/// Interpolates the table at hue h (0..6, wrapping) and saturation s (0..1) over the first
		/// value division, as the DNG reference does for two-dimensional maps: bilinear between
		/// the two nearest hue and saturation entries. The hue shift is in degrees.
		/// </summary>
		private unsafe void Lookup(float h, float s, out float hueShift, out float satScale, out float valScale)
		{
			float hScale = fHueDivisions < 2 ? 0f : fHueDivisions * (1.0f / 6.0f);
			float sScale = fSatDivisions - 1;
			int maxHueIndex0 = (int)fHueDivisions - 1;
			int maxSatIndex0 = (int)fSatDivisions - 2;

			float hScaled = h * hScale;
			float sScaled = Math.Clamp(s, 0f, 1f) * sScale;
			int hIndex0 = (int)hScaled;
			int sIndex0 = Math.Max(0, Math.Min((int)sScaled, maxSatIndex0));
			int hIndex1 = hIndex0 + 1;
			if (hIndex0 >= maxHueIndex0)
			{
				hIndex0 = maxHueIndex0;
				hIndex1 = 0;
			}
			float hFract1 = hScaled - hIndex0;
			float sFract1 = sScaled - sIndex0;
			float hFract0 = 1.0f - hFract1;
			float sFract0 = 1.0f - sFract1;

			HSBModify* table = (HSBModify*)fDeltas;
			HSBModify* e00 = table + hIndex0 * fHueStep + sIndex0;
			HSBModify* e01 = table + hIndex1 * fHueStep + sIndex0;
			int next = fSatDivisions > 1 ? 1 : 0;

			float hueShift0 = hFract0 * e00->fHueShift + hFract1 * e01->fHueShift;
			float satScale0 = hFract0 * e00->fSatScale + hFract1 * e01->fSatScale;
			float valScale0 = hFract0 * e00->fValScale + hFract1 * e01->fValScale;
			e00 += next;
			e01 += next;
			float hueShift1 = hFract0 * e00->fHueShift + hFract1 * e01->fHueShift;
			float satScale1 = hFract0 * e00->fSatScale + hFract1 * e01->fSatScale;
			float valScale1 = hFract0 * e00->fValScale + hFract1 * e01->fValScale;

			hueShift = sFract0 * hueShift0 + sFract1 * hueShift1;
			satScale = sFract0 * satScale0 + sFract1 * satScale1;
			valScale = sFract0 * valScale0 + sFract1 * valScale1;
		}

		/// <summary>
		/// Applies the map to float HSV pixels (IPP layout, each of H, S, V in 0..1, four floats per
		/// pixel) in pSrcDst: the hue is shifted in place, while the saturation and value scales are
		/// written, one float per pixel, to pSat and pVal for the caller to apply after converting
		/// back to RGB. Only the first value division is read.
		/// </summary>
		public unsafe void Apply_32f_C4R_HSV_H1(IntPtr pSrcDst, int srcDstStep, IntPtr pSat, int satStep, IntPtr pVal, int valStep, Int32Rect roiRect)
		{
			for (int y = 0; y < roiRect.Height; y++)
			{
				float* p = (float*)(pSrcDst + (roiRect.Y + y) * srcDstStep) + roiRect.X * 4;
				float* sat = (float*)(pSat + (roiRect.Y + y) * satStep) + roiRect.X;
				float* val = (float*)(pVal + (roiRect.Y + y) * valStep) + roiRect.X;
				for (int x = 0; x < roiRect.Width; x++, p += 4)
				{
					Lookup(p[0] * 6.0f, p[1], out float hueShift, out float satScale, out float valScale);
					float hue = p[0] + hueShift * (1.0f / 360.0f);
					hue -= (float)Math.Floor(hue);
					p[0] = hue;
					sat[x] = satScale;
					val[x] = valScale;
				}
			}
		}

		/// <summary>
		/// Applies the map to float CIE LUV pixels (four floats per pixel) in place, in their
		/// polar LCh form: the hue angle around the u,v plane selects the entry (0 degrees at +u),
		/// the saturation s = C / L (clamped to 0..1) the position between saturation divisions;
		/// the hue is shifted, the chroma scaled by the saturation scale and L by the value scale.
		/// </summary>
		public unsafe void ApplyTest_32f_C4R(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect)
		{
			for (int y = 0; y < roiRect.Height; y++)
			{
				float* p = (float*)(pSrcDst + (roiRect.Y + y) * srcDstStep) + roiRect.X * 4;
				for (int x = 0; x < roiRect.Width; x++, p += 4)
				{
					float l = p[0];
					float chroma = (float)Math.Sqrt(p[1] * p[1] + p[2] * p[2]);
					float degrees = (float)(Math.Atan2(p[2], p[1]) * 180.0 / Math.PI);
					if (degrees < 0f)
						degrees += 360f;
					float saturation = l > 0f ? chroma / l : 0f;

					Lookup(degrees / 60.0f, saturation, out float hueShift, out float satScale, out float valScale);

					double angle = (degrees + hueShift) * Math.PI / 180.0;
					chroma *= satScale;
					p[0] = l * valScale;
					p[1] = chroma * (float)Math.Cos(angle);
					p[2] = chroma * (float)Math.Sin(angle);
				}
			}
		}

		/// <summary>
		/// This is YCbCr chroma in polar form: s is the chroma radius, h the angle scaled to [0,6)
		/// and offset by 1.8, and v the BT.601 luma.
		/// </summary>
		private void RGBtoHSV(float r, float g, float b, out float h, out float s, out float v)
		{
			// y'CrCb, analoge Farbfernsehsignale, genutzt in digitalen Bildverarbeitungsstandards.7 Definiert
			// y' ebenso wie v Y Helligkeit Luminanz (Luma). U und V enthalten die Farbinformation. Keine Gamma-
			// korrektur. r, g, b bereits mit Gamma gefilterte Werte!

			float y = 0.299f * r + 0.587f * g + 0.114f * b;

				float cb = -0.1687f  * r - 0.3313f  * g + 0.5f        * b;
				float cr =  0.5f     * r - 0.4187f  * g - 0.0813f     * b;

				// Convert CbCr to HSB

				// Hue controls the color, and ranges from 0 to 6.
				// Saturation controls the amount that color is used, and ranges from 0 to 1.
				// Brightness is the same as "Intensity", and just controls general brightness, and ranges from 0 to 1.

				v = y;
				s = (float)Math.Sqrt(cb*cb+cr*cr);
				// Atan2 lies in (-π, π], so h starts in (-4.8, 1.2]. C# % keeps the dividend's
				// sign, which is why negatives are lifted by 6. For example, pure +Cb gives -1.8,
				// stored as 4.2.
				h = 3.0f*(float)Math.Atan2(cr,cb) / 3.1415927f - 1.8f;

					
				h %= 6;
				if (h < 0.0f)
				{
					h += 6.0f;
				}
		}

		private void HSVtoRGB(float h, float s, float v, out float r, out float g, out float b)
		{
			// YCbCr, analog color television signals, used in digital image processing standards.7 Defines
			// y ' as well v luminance luma. U and V contain the color information.
			// r, g, b already values filtered with Gamma!
			
			
			h =  (h + 1.8f) % 6.0f;
			
			// The 1.8 offset removed in RGBtoHSV is added back, so h 4.2 maps to angle 0, pure
			// +Cb.
			float Cb = s*(float)Math.Cos(h * Math.PI / 3.0);
			float Cr = s*(float)Math.Sin(h * Math.PI / 3.0);
			
			// These are the YCbCr-to-RGB weights that undo the luma and chroma sums in RGBtoHSV.
			r = v + 1.402f * Cr;
			g = v - 0.34414f * Cb - 0.71414f * Cr;
			b = v + 1.772f * Cb;
		}

		/// <summary>
		/// Hexcone HSB with h in [0,6). For example, (1, 0.5, 0) gives h 0.5, s 1, v 1.
		/// </summary>
		private void RGBtoHSB(float r, float g, float b, out float h, out float s, out float v)
		{
			v = Math.Max(r, Math.Max(g, b));
			float maxRGB = v;
			float minRGB = (float)Math.Min(r, Math.Min(g, b));
			float diffRGB = maxRGB - minRGB;

			// Grey and black skip the divisions, so a zero maximum is never divided by; they get h
			// 0 and s 0.
			if (diffRGB > 0)
			{
				// On ties red wins, then green.
				if (r == maxRGB)
				{
					h = ((g - b) / diffRGB);
					if (h < 0) h += 6.0f;
				}
				else if (g == maxRGB)
				{
					h = 2.0f + ((b - r) / diffRGB);
				}
				else
				{
					h = 4.0f + ((r - g) / diffRGB);
				}
				s = diffRGB / maxRGB;
			}
			else
			{
				h = 0;
				s = 0;
			}
			
		}

		private void HSBtoRGB(float h, float s, float v, out float r, out float g, out float b)
		{
			// Hue controls the color, and ranges from 0 to 6.
			// Saturation controls the amount that color is used, and ranges from 0 to 1.
			// Brightness is the same as "Intensity", and just controls general brightness, and ranges from 0 to 1.

			if (s > 0)
			{
				// Only one period is wrapped, so h must lie in [-6, 12).
				if (h < 0) h += 6.0f;
				if (h >= 6.0f) h -= 6.0f;

				// For example, h 0.5, s 1, v 1 gives sector 0 and f 0.5, which yields (1, 0.5, 0)
				// and reverses the RGBtoHSB example.
				int i = (int)h;
				float f = h - i;
				float p = v * (1.0f - s);
				float q = v * (1.0f - (s * f));
				float t = v * (1.0f - (s * (1 - f)));

				switch (i)
				{
					case 0:
					// Any index other than 1 to 5 is treated as sector 0.
					default:
						r = v;
						g = t;
						b = p;
						break;
					case 1:
						r = q;
						g = v;
						b = p;
						break;
					case 2:
						r = p;
						g = v;
						b = t;
						break;
					case 3:
						r = p;
						g = q;
						b = v;
						break;
					case 4:
						r = t;
						g = p;
						b = v;
						break;
					case 5:
						r = v;
						g = p;
						b = q;
						break;
				}
			}
			else
			{
				r = v;
				g = v;
				b = v;
			}
		}
	}
}
