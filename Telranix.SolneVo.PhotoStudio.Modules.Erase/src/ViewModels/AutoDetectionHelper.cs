/*
 * Finds objects in a photo with an ONNX detection model and provides bitmap helpers for turning
 * mask bitmaps into overlays. DetectAsync wraps and freezes the source, runs Worker on
 * taskScheduler, and raises Completed on the caller's synchronization context. Worker calls
 * Prepare to convert, resize and pad the image to a size the model accepts, then passes the pixel
 * buffer to DetectObjectsUsingPreparedImage and clips each box back to the unpadded image. The
 * static palette, upsampling and dilation methods work on mask bitmaps afterwards, mapping them
 * into a target rectangle.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Helpers;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using BitmapSources = Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
	public class AutoDetectionHelper
	{
		public AutoDetectionHelper(string debugDir)
		{
			// If ComputeSize yields a long edge of 1333, Prepare's rounding up to a multiple of 32
			// gives 1344, the largest edge DetectObjectsUsingPreparedImage accepts.
			detectionSize = new ImageLength(ImageLengthType.WidthAndHeight, 1333, 800, false);
			taskScheduler = new OrderedTaskScheduler();
			this.debugDir = debugDir;
		}

		/// <summary>
		/// Debug images are written only when debugDir is non-empty and the directory already
		/// exists; nothing here creates it.
		/// </summary>
		public bool IsDebug => !string.IsNullOrEmpty(debugDir) && Directory.Exists(debugDir);

		private DetectedObjectCollection Worker(ExternalBufferedBitmap original, double threshold)
		{
			// coarseSize is the resized size before padding. Prepare pads only on the right and
			// bottom, so box coordinates from the model already match this space and need clipping
			// but no offset.
			var descaled = Prepare(original, out var coarseSize);
			if (IsDebug) descaled.SaveJpeg(Path.Combine(debugDir, "prepared_image.jpg"), 75);
			try
			{
				// This succeeds because Prepare copies any bitmap without a direct buffer into an
				// IppMemoryBitmap.
				descaled.TryGetBuffer(out var ps, out var stride);
				var data = DetectObjectsUsingPreparedImage(descaled.PixelWidth, descaled.PixelHeight, ps, stride, descaled.Format.IsBgr(), false, threshold);
				data.CoarseImageSize = coarseSize;
				for (int i = 0; i < data.Count; i++)
				{
					var detectedObject = data[i];
					var r = detectedObject.Bounds;
					// Limits each box to the unpadded area, so parts detected over replicated
					// border pixels are cut away.
					r.Intersect(new Rect(0, 0, data.CoarseImageSize.Width, data.CoarseImageSize.Height));
					// The object is rebuilt with the clipped bounds; type, score, mask and color
					// are carried over unchanged.
					data[i] = new DetectedObject(r, detectedObject.Type, detectedObject.Score, detectedObject.MaskF, detectedObject.Color);
				}
				// A box lying wholly in the padding clips to Rect.Empty and is no detection.
				data.RemoveAll(o => o.Bounds.IsEmpty);
				return data;
			}
			finally
			{
				(descaled as IDisposable)?.Dispose();
			}
		}

		private BitmapSource Prepare(ExternalBufferedBitmap original, out Int32Size coarseSize)
		{
			BitmapSource tmp = original;
			// The model input loop reads three bytes per pixel, so every other format is converted
			// to Bgr24 first.
			if (tmp.Format != PixelFormats.Bgr24) tmp = new IppFormatConvertedBitmap(tmp, PixelFormats.Bgr24);
			detectionSize.ComputeSize(original.PixelWidth, original.PixelHeight, out var w, out var h);
			if (tmp.PixelWidth != w || tmp.PixelHeight != h) tmp = new ResizedBitmap(tmp, w, h, IppiInterpolationType.Cubic);
			coarseSize = new Int32Size(w, h);
			// Example: a resized 1200x700 image gives width max(800, 1216) = 1216 and height
			// max(800, 704) = 800. It is padded by 16 columns on the right and 100 rows at the
			// bottom, copying edge pixels.
			if (tmp.PixelWidth % 32 != 0 || tmp.PixelHeight % 32 != 0 || tmp.PixelWidth < 800 || tmp.PixelHeight < 800)
			{
				int width = System.Math.Max(800, (tmp.PixelWidth + 31) / 32 * 32);
				int height = System.Math.Max(800, (tmp.PixelHeight + 31) / 32 * 32);
				int right = width - tmp.PixelWidth;
				int bottom = height - tmp.PixelHeight;
				tmp = new BorderedBitmap3(tmp, new Int32Thickness(0, 0, right, bottom), IppiBorderType.Replicate, Colors.Black);
			}
			// A second check that rounds each side up to a multiple of 32 again.
			if (tmp.PixelWidth % 32 != 0 || tmp.PixelHeight % 32 != 0)
			{
				int width = (tmp.PixelWidth + 31) / 32 * 32;
				int height = (tmp.PixelHeight + 31) / 32 * 32;
				int right = width - tmp.PixelWidth;
				int bottom = height - tmp.PixelHeight;
				tmp = new BorderedBitmap3(tmp, new Int32Thickness(0, 0, right, bottom), IppiBorderType.Replicate, Colors.Black);
			}
			if (!tmp.TryGetBuffer(out _, out _))
			{
				tmp = new BitmapSources.IppMemoryBitmap(tmp);
			}
			// Freezes the whole chain of wrapped bitmaps so the result is fixed before its buffer
			// is read.
			tmp.FreezeSelfAndAncestors();
			return tmp;
		}

		/// <summary>
		/// Requires a 3-byte-per-pixel buffer with each side between 800 and 1344 and divisible by
		/// 32. Throws ArgumentOutOfRangeException otherwise, before the model is loaded.
		/// </summary>
		public unsafe DetectedObjectCollection DetectObjectsUsingPreparedImage(int width, int height, IntPtr buffer, int stride, bool isBGR, bool isNormalized, double threshold)
		{
			if (System.Math.Min(width, height) < 800)
			{
				throw new ArgumentOutOfRangeException("Short edge must be 800 pixels.");
			}
			if (System.Math.Max(width, height) > 1344)
			{
				throw new ArgumentOutOfRangeException("Long edge must be 1333 pixels.");
			}
			if (width % 32 != 0)
			{
				throw new ArgumentOutOfRangeException("Width edge must be divisible by 32.");
			}
			if (height % 32 != 0)
			{
				throw new ArgumentOutOfRangeException("Height edge must be divisible by 32.");
			}

			// Row byte count for three bytes per pixel; stride may be larger because of row
			// padding.
			int length = width * 3;

			if (stride < length)
			{
				throw new ArgumentOutOfRangeException($"Stride must be at least {length}.");
			}

			// The tensor is laid out channel, row, column.
			var input = new DenseTensor<float>(new[] { 3, height, width });
			// Swapping the offsets puts the buffer's blue byte in channel 0 and its red byte in
			// channel 2, whether the buffer is BGR or RGB.
			int offset_A = isBGR ? 0 : 2;
			int offset_B = isBGR ? 2 : 0;
			// Unless the data is already normalized, a fixed constant is added to each channel.
			// For example, BGR bytes (110, 120, 130) become 7.0199, 4.0535 and 7.2283.
			float base_A = isNormalized ? 0 : -102.9801f;
			float base_B = isNormalized ? 0 : -115.9465f;
			float base_C = isNormalized ? 0 : -122.7717f;
			for (int y = 0; y < height; y++)
			{
				var p = (byte*)(buffer + y * stride);
				for (int x = 0; x < width; x++, p += 3)
				{
					input[0, y, x] = p[offset_A] + base_A;
					input[1, y, x] = p[1] + base_B;
					input[2, y, x] = p[offset_B] + base_C;
				}
			}

			var modelFilePath = Path.Combine(Path.Combine(Path.Combine(DirectoryHelper.ModulesDirectory, "Erase"), "Models"), "object-detection.onnx");

			// A new session is created from the model file on every call and disposed when the
			// method returns.
			using var session = new InferenceSession(modelFilePath);
			using var results = session.Run(new[] { NamedOnnxValue.CreateFromTensor("image", input) });

			// Outputs are looked up by these exact names; a name the model does not produce gives
			// null here.
			var boxesTensor = results.FirstOrDefault(x => x.Name == "6568")?.Value as Tensor<float>;
			var labelsTensor = results.FirstOrDefault(x => x.Name == "6570")?.Value as Tensor<long>;
			var scoresTensor = results.FirstOrDefault(x => x.Name == "6572")?.Value as Tensor<float>;
			var masksTensor = results.FirstOrDefault(x => x.Name == "6887")?.Value as Tensor<float>;

			var result = new DetectedObjectCollection();
			var random = new Random();

			// Each index is one detection; those scoring below threshold are skipped.
			for (int i = 0; i < labelsTensor.Length; i++)
			{
				if (scoresTensor[i] < threshold) continue;
				// Box rows hold two corners as x1, y1, x2, y2 and are turned into position plus
				// width and height.
				var rect = new Rect(boxesTensor[i, 0], boxesTensor[i, 1], boxesTensor[i, 2] - boxesTensor[i, 0], boxesTensor[i, 3] - boxesTensor[i, 1]);
				var mask = new float[28, 28];
				for (int y = 0; y < 28; y++)
				{
					for (int x = 0; x < 28; x++)
					{
						// The 28x28 mask from channel 0 is stored transposed, indexed [x, y].
						mask[x, y] = masksTensor[i, 0, y, x];
					}
				}
				// A new Random per call means the same image can get different overlay colors on
				// each run.
				result.Add(new DetectedObject(rect, (DetectedObjectType)labelsTensor[i], scoresTensor[i], mask, _Colors[random.Next(_Colors.Length)]));
			}

			return result;
		}

		/// <summary>
		/// Must be called on a thread that has a SynchronizationContext, or
		/// FromCurrentSynchronizationContext throws. Completed is then raised on that thread.
		/// </summary>
		public void DetectAsync(WriteableBitmap source, double threshold, object userState, CancellationToken token)
		{
			// The frozen wrapper is what lets Worker read the bitmap on another thread.
			var bmp = new ExternalBufferedBitmap(source);
			bmp.Freeze();
			Task
			.Factory
			.StartNew(() => Worker(bmp, threshold), token, TaskCreationOptions.LongRunning, taskScheduler)
			.ContinueWith(antecedant =>
			{
				// A failure in Worker is passed to Completed with a null result instead of being
				// thrown.
				if (antecedant.IsFaulted)
				{
					Completed?.Invoke(this, new AutoDetectCompletedEventArgs(null, antecedant.Exception, antecedant.IsCanceled, userState));
					return;
				}
				// Cancellation requested after Worker finished still reports cancelled and
				// discards its result.
				if (antecedant.IsCanceled || token.IsCancellationRequested)
				{
					Completed?.Invoke(this, new AutoDetectCompletedEventArgs(null, null, true, userState));
					return;
				}
				Completed?.Invoke(this, new AutoDetectCompletedEventArgs(antecedant.Result, null, false, userState));
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Returns the Cancel flag as set by the Progress handlers, so callers can stop when any
		/// handler requests it.
		/// </summary>
		private bool RaiseProgress(string description, double percentage)
		{
			var q = new ProgressEventArgs(description, percentage);
			Progress?.Invoke(this, q);
			return q.Cancel;
		}

		public event TypedEventHandler<AutoDetectionHelper, ProgressEventArgs> Progress;
		public event TypedEventHandler<AutoDetectionHelper, AutoDetectCompletedEventArgs> Completed;

		private readonly ImageLength detectionSize;
		private readonly TaskScheduler taskScheduler;
		private readonly string debugDir;
		internal Exception LastError { get; private set; }

		/// <summary>
		/// Overlay colors for detections; DetectObjectsUsingPreparedImage picks one at random for
		/// each object.
		/// </summary>
		private static readonly Color[] _Colors =
		{
			RGB(0.125, 0.212, 0.263), RGB(0.816, 0.314, 0.365), RGB(0.224, 0.082, 0.443), RGB(0.494, 0.184, 0.556),
			RGB(0.466, 0.674, 0.188), RGB(0.301, 0.745, 0.933), RGB(0.635, 0.078, 0.184), RGB(0.3, 0.3, 0.3),
			RGB(0.6, 0.6, 0.6), RGB(1, 0, 0), RGB(1, 0.5, 0), RGB(0.749, 0.749, 0),
			RGB(0, 1, 0), RGB(0, 0, 1), RGB(0.667, 0, 1), RGB(0.333, 0.333, 0),
			RGB(0.333, 0.667, 0), RGB(0.333, 1, 0), RGB(0.667, 0.333, 0), RGB(0.667, 0.667, 0),
			RGB(0.667, 1, 0), RGB(1, 0.333, 0), RGB(1, 0.667, 0), RGB(1, 1, 0),
			RGB(0, 0.333, 0.5), RGB(0, 0.667, 0.5), RGB(0, 1, 0.5), RGB(0.333, 0, 0.5),
			RGB(0.333, 0.333, 0.5), RGB(0.333, 0.667, 0.5), RGB(0.333, 1, 0.5), RGB(0.667, 0, 0.5),
			RGB(0.667, 0.333, 0.5), RGB(0.667, 0.667, 0.5), RGB(0.667, 1, 0.5), RGB(1, 0, 0.5),
			RGB(1, 0.333, 0.5), RGB(1, 0.667, 0.5), RGB(1, 1, 0.5), RGB(0, 0.333, 1),
			RGB(0, 0.667, 1), RGB(0, 1, 1), RGB(0.333, 0, 1), RGB(0.333, 0.333, 1),
			RGB(0.333, 0.667, 1), RGB(0.333, 1, 1), RGB(0.667, 0, 1), RGB(0.667, 0.333, 1),
			RGB(0.667, 0.667, 1), RGB(0.667, 1, 1), RGB(1, 0, 1), RGB(1, 0.333, 1),
			RGB(1, 0.667, 1), RGB(0.333, 0, 0), RGB(0.5, 0, 0), RGB(0.667, 0, 0),
			RGB(0.833, 0, 0), RGB(1, 0, 0), RGB(0, 0.167, 0), RGB(0, 0.333, 0),
			RGB(0, 0.5, 0), RGB(0, 0.667, 0), RGB(0, 0.833, 0), RGB(0, 1, 0),
			RGB(0, 0, 0.167), RGB(0, 0, 0.333), RGB(0, 0, 0.5), RGB(0, 0, 0.667),
			RGB(0, 0, 0.833), RGB(0, 0, 1), RGB(0, 0, 0), RGB(0.143, 0.143, 0.143),
			RGB(0.857, 0.857, 0.857), RGB(1, 1, 1)
		};

		/// <summary>
		/// Maps a 0..1 component to a byte with rounding, e.g. 0.5 * 255 + 0.5 = 128.
		/// </summary>
		private static Color RGB(double r, double g, double b) => Color.FromRgb((byte)(r * 255 + 0.5), (byte)(g * 255 + 0.5), (byte)(b * 255 + 0.5));

		/// <summary>
		/// For an 8-bit indexed mask, a pixel value becomes the opacity of the given color: 0 is
		/// fully transparent and 255 is opaque.
		/// </summary>
		public static BitmapPalette CreatePalette(Color color)
		{
			var colors = new Color[256];
			for (int i = 0; i < 256; i++)
			{
				colors[i] = Color.FromArgb((byte)i, color.R, color.G, color.B);
			}
			return new BitmapPalette(colors);
		}

		/// <summary>
		/// Like CreatePalette, except index 1 is also fully transparent, so mask values of 0 and 1
		/// both stay hidden.
		/// </summary>
		public static BitmapPalette CreatePaletteSpecial(Color color)
		{
			var colors = new Color[256];
			colors[0] = Color.FromArgb(0, color.R, color.G, color.B);
			colors[1] = Color.FromArgb(0, color.R, color.G, color.B);
			for (int i = 2; i < 256; i++)
			{
				colors[i] = Color.FromArgb((byte)i, color.R, color.G, color.B);
			}
			return new BitmapPalette(colors);
		}

		public static BitmapPalette CreateSolidPalette(Color color)
		{
			var colors = new Color[256];
			// Only index 0 is transparent; every nonzero mask value shows the color fully opaque.
			colors[0] = Colors.Transparent;
			for (int i = 1; i < 256; i++)
			{
				colors[i] = color;
			}
			return new BitmapPalette(colors);
		}

		/// <summary>
		/// Resizes in several steps so that no step enlarges by more than rate. Width is done
		/// first, then height. Example: width 28 to 200 with rate 2 gives ratio 7.14 and 3 steps of
		/// about 1.927, producing widths 54, 104 and 200.
		/// </summary>
		public static BitmapSource SmoothUpsample(BitmapSource original, int width, int height, double rate, IppiInterpolationType interpType)
		{
			double ratioX = width / (double)original.PixelWidth;
			// A ratio at or below 1 gives a logarithm of zero or less, so the resize happens in
			// one step.
			int phaseCountX = (int)System.Math.Max(1, System.Math.Ceiling(System.Math.Log(ratioX, rate)));
			double rateX = System.Math.Pow(ratioX, 1.0 / phaseCountX);
			double ratioY = height / (double)original.PixelHeight;
			int phaseCountY = (int)System.Math.Max(1, System.Math.Ceiling(System.Math.Log(ratioY, rate)));
			double rateY = System.Math.Pow(ratioY, 1.0 / phaseCountY);
			BitmapSource result = original;
			for (int i = 0; i < phaseCountX; i++)
			{
				// Each step's size comes from the original size rather than the previous result,
				// so rounding does not build up and the last step lands on the target.
				int widthT = (int)System.Math.Round(original.PixelWidth * System.Math.Pow(rateX, i + 1));
				result = new ResizedBitmap(result, widthT, result.PixelHeight, interpType);
			}
			for (int i = 0; i < phaseCountY; i++)
			{
				int heightT = (int)System.Math.Round(original.PixelHeight * System.Math.Pow(rateY, i + 1));
				result = new ResizedBitmap(result, result.PixelWidth, heightT, interpType);
			}
			return result;
		}

		public static BitmapSources.IppMemoryBitmap EnlargeMask(BitmapSource original, int border, int dilate, Rect maxRect, ref Rect rect, out Int32Rect dstRect)
		{
			var m = Matrix.Identity;
			// The matrix maps mask pixels into rect. Example: a 28x28 mask in rect (100, 50, 56,
			// 112) with border 1 scales by 2 and 4, and rect grows to (98, 46, 60, 120).
			m.Scale(rect.Width / original.PixelWidth, rect.Height / original.PixelHeight);
			m.Translate(rect.X, rect.Y);
			rect = m.Transform(new Rect(-border, -border, original.PixelWidth + border * 2, original.PixelHeight + border * 2));
			dstRect = rect.AsInt32Rect();

			BitmapSource tmp = original;
			// For border 1, a single ring copying the mask's edge values is added. For larger
			// borders, border - 1 black rings are added first, and the replicated outer ring then
			// copies that black.
			if (border > 0)
			{
				if (border > 1)
				{
					tmp = new BorderedBitmap3(original, new Int32Thickness(border - 1), IppiBorderType.Constant, Colors.Black);
				}
				tmp = new BorderedBitmap3(tmp, new Int32Thickness(1), IppiBorderType.Replicate, Colors.Black);
			}

			tmp = SmoothUpsample(tmp, dstRect.Width, dstRect.Height, 2, IppiInterpolationType.Linear);

			if (dilate > 0)
			{
				// Both rectangles grow by dilate on every side to hold the dilated result, which
				// is computed at the output resolution.
				rect = rect.Inflate(dilate);
				dstRect = dstRect.Inflate(dilate);
				tmp = new BorderedBitmap3(tmp, new Int32Thickness(dilate), IppiBorderType.Replicate, Colors.Black);
				var temp = new BitmapSources.IppMemoryBitmap(tmp.PixelWidth, tmp.PixelHeight, tmp.Format, 0);
				int kernelSize = dilate * 2 + 1;
				var mask = BrushBuilder.CreateDiscMask(kernelSize);
				using (var morphSrc = new BitmapSources.IppMemoryBitmap(tmp))
				{
					IPP.MorphDilate_32f_C1R(morphSrc.Buffer, morphSrc.Stride, temp.Buffer, temp.Stride, temp.Bounds(), mask, new Int32Size(kernelSize, kernelSize), IppiBorderType.Replicate, 0);
				}
				tmp = temp;
			}

			// Passing Rect.Empty skips clipping. Otherwise the rectangle is clipped to maxRect and
			// the matching region of the mask is cut out, with roi measured from the unclipped
			// dstRect's corner.
			if (maxRect != Rect.Empty)
			{
				rect.Intersect(maxRect);
				var dstRectEx = rect.AsInt32Rect();
				var roi = new Int32Rect(dstRectEx.X - dstRect.X, dstRectEx.Y - dstRect.Y, dstRectEx.Width, dstRectEx.Height);
				dstRect = dstRectEx;
				return new BitmapSources.IppMemoryBitmap(new IppFormatConvertedBitmap(tmp, PixelFormats.Gray8), roi, 0);
			}
			return new BitmapSources.IppMemoryBitmap(new IppFormatConvertedBitmap(tmp, PixelFormats.Gray8));
		}

		public static BitmapSources.IppMemoryBitmap DilateAndEnlargeMask(BitmapSource original, int border, int dilateRadius, ref Rect rect, out Int32Rect dstRect)
		{
			var m = Matrix.Identity;
			m.Scale(rect.Width / original.PixelWidth, rect.Height / original.PixelHeight);
			m.Translate(rect.X, rect.Y);
			rect = m.Transform(new Rect(-border, -border, original.PixelWidth + border * 2, original.PixelHeight + border * 2));
			dstRect = rect.AsInt32Rect();

			// Unlike EnlargeMask, the border copies edge values and dilation runs at the source
			// resolution before resizing, so dilateRadius is measured in source pixels.
			var extended = new BorderedBitmap3(original, new Int32Thickness(border), IppiBorderType.Replicate, Colors.Black);
			using var temp = new BitmapSources.IppMemoryBitmap(extended);
			int kernelSize = dilateRadius * 2 + 1;
			var mask = BrushBuilder.CreateDiscMask(kernelSize);
			using (var morphSrc = new BitmapSources.IppMemoryBitmap(extended))
			{
				IPP.MorphDilate_32f_C1R(morphSrc.Buffer, morphSrc.Stride, temp.Buffer, temp.Stride, temp.Bounds(), mask, new Int32Size(kernelSize, kernelSize), IppiBorderType.Replicate, 0);
			}

			// The dilated mask is scaled to the destination size with cubic interpolation using B
			// = 0 and C = 0.5, then converted to Gray8.
			return new BitmapSources.IppMemoryBitmap(new IppFormatConvertedBitmap(new ResizedBitmap(temp, dstRect.Width, dstRect.Height, IppiInterpolationType.Cubic) { ValueB = 0.0, ValueC = 0.5 }, PixelFormats.Gray8));
		}

		public static BitmapSources.IppMemoryBitmap DilateMask(BitmapSource original, int dilateRadius)
		{
			// dest starts as a copy of the source. A second copy serves as the dilation input, so
			// input and output buffers are never the same.
			var dest = new BitmapSources.IppMemoryBitmap(original);
			int kernelSize = dilateRadius * 2 + 1;
			var mask = BrushBuilder.CreateDiscMask(kernelSize);
			using (var temp = new BitmapSources.IppMemoryBitmap(original))
			{
				IPP.MorphDilate_8u_C1R(temp.Buffer, temp.Stride, dest.Buffer, dest.Stride, dest.Bounds(), mask, new Int32Size(kernelSize, kernelSize), IppiBorderType.Replicate, 0);
			}
			return dest;
		}
	}
}
