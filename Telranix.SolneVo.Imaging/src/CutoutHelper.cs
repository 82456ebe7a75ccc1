/*
 * Turns an image into a foreground mask or a cutout with a background-removal model run at
 * 320×320, optionally refined back to full size through an image pyramid with guided filtering and
 * cropped to the mask's bounds. The async entry points load a file, queue the work on a one-thread
 * scheduler, and run the callback on the caller's synchronization context. Those entry points
 * share a pending-job counter and a lazily created model, and the model is released when the
 * counter returns to zero. Blob describes one labelled region of a mask and scores it. Small
 * helpers test for transparency, find the mask bounding box, find the first background pixel and
 * remap mask levels.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.AI;
using Telranix.SolneVo.Imaging.BitmapSources;
using static Telranix.SolneVo.Imaging.IPP;
using Telranix.SolneVo.Imaging.OpenCV;
using System;
using System.Runtime.InteropServices;
using Telranix.SolneVo.Controls.Threading;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SysBitmapSource = System.Windows.Media.Imaging.BitmapSource;

namespace Telranix.SolneVo.Imaging
{
	public static partial class CutoutHelper
	{
		/// <summary>
		/// Classification carried by a Blob; the Blob constructor sets every new blob to Other.
		/// </summary>
		public enum BlobType
		{
			Background = 0,
			Subject = 1,
			Other = 2
		}

		/// <summary>
		/// Concurrency level 1 makes queued cutout and mask jobs run one at a time in queue order,
		/// so the shared _removeBgModel is not used by two of these jobs at once.
		/// </summary>
		private static LimitedConcurrencyLevelTaskScheduler _taskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);
		private static Task _cutoutTask;
		private static RemoveBgModel _removeBgModel;
		/// <summary>
		/// Incremented when an async job is queued and decremented in that job's continuation. When
		/// it reaches zero, the cached model is dropped and is recreated on the next GetMask call.
		/// </summary>
		private static int _taskCounter;

		private static string _removeBgModelPath;

		public static string RemoveBgModelPath
		{
			get
			{
				return _removeBgModelPath;
			}
			set
			{
				_removeBgModelPath = value;
			}
		}

		/// <summary>
		/// The model is created lazily from RemoveBgModelPath only when _removeBgModel is null, so
		/// changing the path affects only models created after the cached one is cleared.
		/// </summary>
		static CutoutHelper()
		{
			_removeBgModelPath = Path.Combine(DirectoryHelper.ModulesDirectory, "RemoveBg", "Models");
		}

		public static TaskScheduler TaskScheduler
		{
			get
			{
				return _taskScheduler;
			}
		}

		/// <summary>
		/// Alpha is byte 3 of each 4-byte BGRA pixel. The scan stops at the first pixel whose alpha
		/// is below 255. Non-Bgra32 formats always return false. Example: a 2×1 image with alphas
		/// 255 and 128 returns true at x=1.
		/// </summary>
		public static bool IsTransparent(IppMemoryBitmap image)
		{
			bool ret = false;
			if (image.Format == PixelFormats.Bgra32)
			{
				for (int y = 0; y < image.PixelHeight; ++y)
				{
					unsafe
					{
						byte* alpha = (byte*)image.BufferAt(0, y);
						alpha += 3;
						for (int x = 0; x < image.PixelWidth; ++x)
						{
							if (*alpha != 255)
							{
								ret = true;
								break;
							}
							alpha += 4;
						}
						if (ret == true)
							break;
					}
				}
			}
			return ret;
		}

		public struct Stat
		{

			private Int32Rect _bounds;

			public Int32Rect Bounds
			{
				readonly get
				{
					return _bounds;
				}
				set
				{
					_bounds = value;
				}
			}

			private int _area;

			public int Area
			{
				readonly get
				{
					return _area;
				}
				set
				{
					_area = value;
				}
			}
		}

		/// <summary>
		/// One connected region whose Label matches the values in a 32-bit label image. totalPixels
		/// is kept only for Score.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Label={Label} Bounds={Bounds} Area={Area} Mean={Mean} RelativeSize={RelativeSize}")]
		public class Blob
		{
			private int _totalPixels;

			public Blob(int label, Int32Rect bounds, int area, int totalPixels)
			{
				Type = BlobType.Other;
				_label = label;
				_bounds = bounds;
				_area = area;
				_totalPixels = totalPixels;
			}

			private readonly int _label;

			public int Label
			{
				get
				{
					return _label;
				}
			}

			private readonly Int32Rect _bounds;

			public Int32Rect Bounds
			{
				get
				{
					return _bounds;
				}
			}

			private readonly int _area;

			public int Area
			{
				get
				{
					return _area;
				}
			}


			/// <summary>
			/// Counts mask levels only for pixels inside Bounds whose label equals Label. Mean is
			/// the sum of i*hist[i] divided by Area, so it is the true average only when Area
			/// equals that pixel count. Example: Area 4 with levels 255, 255, 0, 0 gives Mean
			/// 127.5.
			/// </summary>
			public unsafe void ComputeHist(IppMemoryBitmap mask, IppImage labels)
			{
				int[] hist = new int[256];
				for (int y = 0; y < Bounds.Height; ++y)
				{
					byte* pm = (byte*)mask.BufferAt(Bounds.X, Bounds.Y + y);
					int* pl = (int*)labels[Bounds.X, Bounds.Y + y];
					for (int x = 0; x < Bounds.Width; ++x)
					{
						if (*(pl + x) == Label)
							++hist[pm[x]];
					}
				}
				Hist = hist;
				double total = 0;
				for (int i = 0; i < 256; ++i)
				{
					total += (i * hist[i]);
				}
				Mean = total / Area;
			}

			/// <summary>
			/// Pixels of other labels that fall inside this bounding box keep their mask values;
			/// only pixels of this label are zeroed.
			/// </summary>
			public unsafe void RemoveFromMask(IppMemoryBitmap mask, IppImage labels)
			{
				for (int y = 0; y < Bounds.Height; ++y)
				{
					byte* pm = (byte*)mask.BufferAt(Bounds.X, Bounds.Y + y);
					int* pl = (int*)labels[Bounds.X, Bounds.Y + y];
					for (int x = 0; x < Bounds.Width; ++x)
					{
						pm[x] = (byte)(*(pl + x) == Label ? 0 : pm[x]);
					}
				}
			}

			private int[] _hist;

			public int[] Hist
			{
				get
				{
					return _hist;
				}
				set
				{
					_hist = value;
				}
			}

			private double _relativeSize;

			public double RelativeSize
			{
				get
				{
					return _relativeSize;
				}
				set
				{
					_relativeSize = value;
				}
			}

			private double _mean;

			public double Mean
			{
				get
				{
					return _mean;
				}
				set
				{
					_mean = value;
				}
			}

			private BlobType _type;

			public BlobType Type
			{
				get
				{
					return _type;
				}
				set
				{
					_type = value;
				}
			}


			/// <summary>
			/// Normalized mean level times the fraction of the image covered. Example: Mean 204,
			/// Area 5000, total 100000 gives 0.8 * 0.05 = 0.04.
			/// </summary>
			public double Score
			{
				get
				{
					return (Mean / 255) * ((double)Area / _totalPixels);
				}
			}
		}

		/// <summary>
		/// Returns the tightest rectangle holding every nonzero pixel, or Int32Rect.Empty for an
		/// all-zero mask. Example: nonzero pixels only at (3,2) and (7,5) give (3,2,5,4).
		/// </summary>
		public static unsafe Int32Rect GetMaskBBox(IppMemoryBitmap mask)
		{
			int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
			for (int y = 0; y < mask.PixelHeight; ++y)
			{
				byte* row = (byte*)(mask.BufferAt(0, y));
				bool isStrip = false;
				for (int x = 0; x < mask.PixelWidth; ++x)
				{
					if (*(row + x) == 0)
					{
						continue;
					}
					left = System.Math.Min(left, x);
					right = System.Math.Max(right, x);
					isStrip = true;
				}
				if (isStrip)
				{
					top = System.Math.Min(top, y);
					bottom = System.Math.Max(bottom, y);
				}
			}
			if (left != int.MaxValue)
				return new Int32Rect(left, top, right - left + 1, bottom - top + 1);
			return Int32Rect.Empty;
		}

		/// <summary>
		/// horzSubdivisions and vertSubdivisions act as tile sizes in pixels, not tile counts. A
		/// last tile smaller than a quarter of the tile size is merged into its neighbour. Example:
		/// width 2100 with size 1024 gives wc=3 with a 52-pixel remainder below 256, so wc becomes
		/// 2 and the tiles are 1024 and 1076 wide.
		/// </summary>
		private static Int32Rect[] Subdivise(Int32Rect rect, int horzSubdivisions, int vertSubdivisions)
		{

			int w, h;
			int wc = (rect.Width + horzSubdivisions - 1) / horzSubdivisions;
			int hc = (rect.Height + vertSubdivisions - 1) / vertSubdivisions;

			bool truncateW = false;
			bool truncateH = false;

			if (wc > 1 && rect.Width - (wc - 1) * horzSubdivisions < horzSubdivisions / 4)
			{
				wc--;
				truncateW = true;
			}

			if (hc > 1 && rect.Height - (hc - 1) * vertSubdivisions < vertSubdivisions / 4)
			{
				hc--;
				truncateH = true;
			}

			int y0 = rect.Y;
			int height = rect.Height;
			Int32Rect[] ret = new Int32Rect[wc * hc];
			for (int y = 0, index = 0; y < hc; ++y)
			{
				int x = rect.X;
				int width = rect.Width;
				// Clips a last row that was not merged to the rectangle's remaining height.
				h = System.Math.Min(vertSubdivisions, height);
				if (y == hc - 1 && truncateH)
				{
					h = rect.Height - (hc - 1) * vertSubdivisions;
				}

				for (int xx = 0; xx < wc; ++xx, index++)
				{
					w = System.Math.Min(horzSubdivisions, width);
					if (xx == wc - 1 && truncateW)
					{
						w = rect.Width - (wc - 1) * horzSubdivisions;
					}

					var bounds = new Int32Rect(x, y0, w, h);
					ret[index] = bounds;
					x += horzSubdivisions;
					width -= horzSubdivisions;
				}

				y0 += vertSubdivisions;
				height -= vertSubdivisions;
			}


			return ret;
		}

		/// <summary>
		/// As called from GetMask, image is the single-channel mask to upscale and mask is the
		/// three-channel guide whose size sets the output.
		/// </summary>
		private static IppMemoryBitmap Refinement(
		   IppMemoryBitmap image,
		   IppMemoryBitmap mask,
		   int r = 4,
		   double eps = 0.0001,
		   float remaps = 0.5f,
		   int chunksize = 1024)
		{
			var corrected = new IppMemoryBitmap(mask.PixelWidth, mask.PixelHeight, image.Format);

			// Lookup table that blends each level with its Smoothstep value by the weight remaps,
			// then rounds. A weight of 0 leaves levels unchanged.
			byte[] rawmask = new byte[256];
			for (int t = 0; t < 256; ++t)
			{
				var x = t / 255f;
				x = MathHelper.Lerp(x, MathHelper.Smoothstep(x), remaps);
				rawmask[t] = (byte)(x.Clamp(0, 1) * 255 + 0.5f);
			}

			// Runs at most 4 chunk tasks at once, fewer on machines with fewer processors.
			int s = 4;
			var chunks = Subdivise(mask.Bounds(), chunksize, chunksize);
			var tasks = new Action[chunks.Length];
			for (int i = 0; i < chunks.Length; ++i)
			{
				var b = chunks[i];
				// Each task writes only its own chunk of corrected, so the tasks can run in
				// parallel. The working area is grown by 2r+2 pixels, clamped to the image, so the
				// filter at chunk edges sees neighbouring pixels; only the inner part of tmp is
				// copied back.
				tasks[i] = new Action(() =>
				{
					var border = default(Int32Thickness);
					var workingArea = b.SafeInflate((Int32Thickness)(2 * r + 2), corrected.Bounds(), out border);
					using (var tmp = new IppImage(b.Width, b.Height, IPP.GetIppFormat(image.Format), border, true, "1"))
					{
						IPP.Resize(image.Buffer, image.Size(), image.Stride, tmp[-border.Left, -border.Top], corrected.Size(), tmp.Stride, IppFormat.ippFormat_8u_C1, workingArea, IppiInterpolationType.ippCubic, 0.33333334f, 0.33333334f, 3, IppiBorderType.ippBorderRepl);
						CV.GuidedFilter_8u_C3C1R(mask.BufferAt(b.X, b.Y), mask.Stride, (nint)tmp, tmp.Stride, (nint)tmp, tmp.Stride, tmp.BoundsWithBorder, r, eps);
						IPP.Copy_8u_C1R((IntPtr)tmp, tmp.Stride, corrected.BufferAt(b.X, b.Y), corrected.Stride, tmp.Bounds);
					}
					// The remap curve is applied after the filtered chunk is copied, and only to
					// this chunk's rectangle.
					IPP.LUT_8u_C1IR(corrected.BufferAt(b.X, b.Y), corrected.Stride, b.OffsetTo(0, 0), rawmask);
				});

			}

			var opts = new ParallelOptions()
			{
				MaxDegreeOfParallelism = System.Math.Min(s, Environment.ProcessorCount)
			};

			System.Threading.Tasks.Parallel.Invoke(opts, tasks);

			return corrected;
		}


		/// <summary>
		/// Assigns a fresh CancellationTokenSource to the caller's variable so the caller can
		/// cancel. The token skips the job if it is cancelled before it starts and is also passed
		/// to CutoutImage. A Bgra32 file with any transparent pixel is returned as loaded; other
		/// images are converted to Rgb24 first.
		/// </summary>
		public static void CutoutImageAsync(string fileName, ref CancellationTokenSource asyncActionToAssign, Action<SysBitmapSource> completedFunction)
		{
			asyncActionToAssign = new CancellationTokenSource();
			var token = asyncActionToAssign.Token;

			_taskCounter++;
			_cutoutTask = Task.Factory.StartNew(() =>
			{
				var image = new BitmapImageEx();
				image.BeginInit();
				image.AllowTransparency = true;
				image.Prefers8BitRaw = true;
				image.PreferredBitDepth = 8;
				image.PreferredColorProfile = ColorProfileSource.sRGB;
				image.PrefersRgbOrder = true;
				image.FileName = fileName;
				image.EndInit();
				image.Freeze();


				var im = (IppMemoryBitmap)image;
				if (im.Format == PixelFormats.Bgra32 && IsTransparent(im))
				{
					return im;
				}

				if (im.Format != PixelFormats.Rgb24)
				{
					var temp = new IppMemoryBitmap(new IppFormatConvertedBitmap(im, PixelFormats.Rgb24));
					im.Dispose();
					im = temp;
				}

				var ret = CutoutImage(im, true, true, true, true, true, token);
				ret.Freeze();
				return ret;
			}, token, TaskCreationOptions.None, _taskScheduler).ContinueWith((antecedant) =>
			{
				// The callback runs only when the job completes normally; faulted or cancelled
				// jobs get no callback.
				_taskCounter--;
				_cutoutTask = null;
				if (_taskCounter == 0)
				{
					_removeBgModel = null;
				}
				if (!antecedant.IsFaulted && !antecedant.IsCanceled && antecedant.IsCompleted)
				{
					completedFunction((SysBitmapSource)antecedant.Result);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext()); // pour éviter un scheduler null il faut être sûr qu'il n'y aie pas de soucis de synchronisme
		}

		/// <summary>
		/// Scans rows top to bottom and left to right, and returns null when no pixel is zero.
		/// </summary>
		public static unsafe Int32Point? GetFirstBackgroundPixelLocation(IppMemoryBitmap mask)
		{
			for (int y = 0; y < mask.PixelHeight; ++y)
			{
				byte* p = (byte*)mask.BufferAt(0, y);
				for (int x = 0; x < mask.PixelWidth; ++x)
				{
					if (*(p + x) == 0)
					{
						return new Int32Point(x, y);
					}
				}
			}
			return default;
		}

		/// <summary>
		/// Linearly stretches levels between low and high to the full 0–255 range and clamps the
		/// rest. Example: low 0.2 and high 0.8 map level 128 to 128, while levels at or below 51
		/// become 0.
		/// </summary>
		public static void RemapMask(IppMemoryBitmap mask, float low, float high)
		{

			byte[] raw = new byte[256];
			for (int i = 0; i < 256; ++i)
			{
				var x = MathHelper.Remap(i / 255f, low, high, 0, 1).Clamp(0, 1);
				raw[i] = (byte)(x * 255 + 0.5f);
			}

			IPP.LUT_8u_C1IR(
				mask.Buffer,
				mask.Stride,
				mask.Bounds(),
				raw);
		}
		/// <summary>
		/// Builds a Gray8 mask with the model's output. A one-colour image skips the model and gets
		/// an all-255 mask. With refine, the mask is upscaled level by level through the pyramid;
		/// without it, one cubic resize restores full size. The token is checked only while the
		/// pyramid is built.
		/// </summary>
		public static IppMemoryBitmap GetMask(IppMemoryBitmap bi, bool removeArtifacts, bool crop, bool refine, bool dispose, bool onecolortest, CancellationToken token = default(CancellationToken))
		{
			IppMemoryBitmap ret = null;

			Int32Rect bounds;

			if (onecolortest)
			{
				bi.ComputeHistogram(256, out var hr, out var hg, out var hb, out _); // ignore alpha
				var r = hr.Count(n => n > 0);
				var g = hg.Count(n => n > 0);
				var b = hb.Count(n => n > 0);

				// Exactly one used bin in each of the R, G and B histograms means every pixel has
				// the same colour.
				if (r == 1 && g == 1 && b == 1) //one color image
				{
					ret = new IppMemoryBitmap(bi.PixelWidth, bi.PixelHeight, PixelFormats.Gray8);
					IPP.Set_8u_C1R(255, ret.Buffer, ret.Stride, ret.Bounds());
					ret.Freeze();
					if (dispose)
						bi.Dispose();
					return ret;
				}
			}

			bounds = bi.Bounds();
			if (refine == true)
			{
				BitmapSourcePyramid pyramid = new BitmapSourcePyramid(bi, 512);

				// Keeps adding pyramid levels while the previous level is at least 640 pixels in
				// both dimensions.
				for (int p = 1; p < pyramid.MaxLevels; p++)
				{
					if (pyramid[p - 1].PixelWidth < 640 || pyramid[p - 1].PixelHeight < 640)
						break;
					token.ThrowIfCancellationRequested();
					pyramid.CreateNextLevel(IppiInterpolationType.ippCubic);
				}

				// The model works on a 320×320 input and output in both the refine and non-refine
				// paths.
				ret = new IppMemoryBitmap(320, 320, PixelFormats.Gray8);
				using (var resized = new IppMemoryBitmap(new ResizedBitmap(pyramid.LastLevel, new Int32Size(320, 320), IppiInterpolationType.ippCubic)))
				{
					if (_removeBgModel == null)
					{
						_removeBgModel = new RemoveBgModel(RemoveBgModelPath);
					}
					_removeBgModel.Segment(resized.Buffer, resized.Stride, ret.Buffer, ret.Stride, resized.PixelWidth, resized.PixelHeight);

					if (removeArtifacts)
					{
						RemoveArtifacts(ret, 0.02);
					}
				}

				// Walks from the smallest level back to level 0. Each step upsamples the mask to
				// that level's size, guided by the level, so the final mask matches bi's size.
				for (int p = pyramid.LevelCount - 1; p >= 0; p--)
				{
					var refined = Refinement(ret, pyramid[p]);
					ret.Dispose();
					ret = refined;
				}

				// Level 0 is not disposed here; its lifetime follows the dispose flag.
				for (int p = 1; p < pyramid.LevelCount; p++)
				{
					pyramid[p].Dispose();
				}
			}
			else
			{
				ret = new IppMemoryBitmap(bi.PixelWidth, bi.PixelHeight, PixelFormats.Gray8);

				using (var tmp = new IppMemoryBitmap(320, 320, PixelFormats.Gray8))
				{
					using (var resized = new IppMemoryBitmap(new ResizedBitmap(bi, new Int32Size(320, 320), IppiInterpolationType.ippCubic))) //cubic
					{
						if (_removeBgModel == null)
						{
							_removeBgModel = new RemoveBgModel(RemoveBgModelPath);
						}
						_removeBgModel.Segment(resized.Buffer, resized.Stride, tmp.Buffer, tmp.Stride, resized.PixelWidth, resized.PixelHeight);

						if (removeArtifacts)
						{
							RemoveArtifacts(tmp, 0.02);
						}
					}

					ret.WritePixels(new ResizedBitmap(tmp, ret.Size(), IppiInterpolationType.ippCubic), Int32Rect.Empty, 0, 0);
				}
			}

			if (crop)
			{
				// crop image to mask area + 1 px padding
				bounds = GetMaskBBox(ret);
				// Pads the bounding box by 1 pixel and clips it to the mask. The mask and bi are
				// both cropped only when the box is smaller than the full image.
				bounds = bounds.Inflate(1).Intersect(ret.Bounds());

				if (bounds != ret.Bounds())
				{
					var tmp = new IppMemoryBitmap(new CroppedBitmap(ret, bounds));
					ret.Dispose();
					ret = tmp;
					var bi2 = new IppMemoryBitmap(new CroppedBitmap(bi, bounds));
					if (dispose)
						bi.Dispose();
					bi = bi2;
					// bi2 is a cropped copy owned here, so it is always disposed, whatever the
					// caller asked.
					dispose = true;
				}
			}

			if (dispose)
				bi.Dispose();

			return ret;
		}

		/// <summary>
		/// Same queueing, counter and callback rules as CutoutImageAsync, but runs GetMask. A
		/// Bgra32 file is returned as the loaded image itself, without a transparency check or
		/// Rgb24 conversion.
		/// </summary>
		public static void GetMaskAsync(string fileName, ref CancellationTokenSource asyncActionToAssign, Action<SysBitmapSource> completedFunction)
		{
			asyncActionToAssign = new CancellationTokenSource();
			var token = asyncActionToAssign.Token;

			_taskCounter++;
			_cutoutTask = Task.Factory.StartNew(() =>
			{
				var image = new BitmapImageEx();
				image.BeginInit();
				image.AllowTransparency = true;
				image.Prefers8BitRaw = true;
				image.PreferredBitDepth = 8;
				image.PreferredColorProfile = ColorProfileSource.sRGB;
				image.PrefersRgbOrder = true;
				image.FileName = fileName;
				image.EndInit();

				image.Freeze();


				if (image.Format == PixelFormats.Bgra32)
					return (IppMemoryBitmap)image;

				var mask = GetMask(image, true, true, true, true, true, token);
				mask.Freeze();

				return mask;
			}, token, TaskCreationOptions.None, _taskScheduler).ContinueWith((antecedant) =>
			{
				_taskCounter--;
				_cutoutTask = null;
				if (_taskCounter == 0)
				{
					_removeBgModel = null;
				}
				if (!antecedant.IsFaulted && !antecedant.IsCanceled && antecedant.IsCompleted)
				{
					completedFunction((SysBitmapSource)antecedant.Result);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext()); // pour éviter un scheduler null il faut être sûr qu'il n'y aie pas de soucis de synchronisme
		}

	}
}
