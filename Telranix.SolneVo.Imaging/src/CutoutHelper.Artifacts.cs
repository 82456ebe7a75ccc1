using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
	public static partial class CutoutHelper
	{
		/// <summary>
		/// Returns the image as Bgra32 with the subject mask of GetMask as alpha. With crop, the
		/// result is cut to the subject box plus 1 px. If dispose is true, image is disposed.
		/// </summary>
		public static IppMemoryBitmap CutoutImage(IppMemoryBitmap image, bool removeArtifacts, bool crop, bool refine, bool dispose, bool onecolortest, CancellationToken token = default(CancellationToken))
		{
			IppMemoryBitmap result;
			using (var mask = GetMask(image, removeArtifacts, false, refine, false, onecolortest, token))
			{
				token.ThrowIfCancellationRequested();
				Int32Rect bounds = image.Bounds();
				if (crop)
				{
					var box = GetMaskBBox(mask);
					if (!box.IsEmpty)
					{
						bounds = box.Inflate(1).Intersect(image.Bounds());
					}
				}

				result = new IppMemoryBitmap(new IppFormatConvertedBitmap(new CroppedBitmap(image, bounds), PixelFormats.Bgra32));
				unsafe
				{
					for (int y = 0; y < bounds.Height; ++y)
					{
						byte* pm = (byte*)mask.BufferAt(bounds.X, bounds.Y + y);
						byte* pa = (byte*)result.BufferAt(0, y) + 3;
						for (int x = 0; x < bounds.Width; ++x, pa += 4)
						{
							*pa = pm[x];
						}
					}
				}
			}

			if (dispose)
				image.Dispose();

			return result;
		}

		/// <summary>
		/// Removes from a Gray8 mask the separate blobs of non-zero pixels that cover less than
		/// minRelativeSize of the image. The blob with the best score is the subject and is always
		/// kept.
		/// </summary>
		public static void RemoveArtifacts(IppMemoryBitmap mask, double minRelativeSize)
		{
			int totalPixels = mask.PixelWidth * mask.PixelHeight;
			using (var labels = new IppImage(mask.PixelWidth, mask.PixelHeight, IppFormat.ippFormat_32s_C1))
			{
				var blobs = LabelBlobs(mask, labels, totalPixels);
				Blob subject = null;
				foreach (var blob in blobs)
				{
					blob.ComputeHist(mask, labels);
					blob.RelativeSize = (double)blob.Area / totalPixels;
					if (subject == null || blob.Score > subject.Score)
						subject = blob;
				}
				if (subject != null)
					subject.Type = BlobType.Subject;

				foreach (var blob in blobs)
				{
					if (blob.Type != BlobType.Subject && blob.RelativeSize < minRelativeSize)
						blob.RemoveFromMask(mask, labels);
				}
			}
		}

		/// <summary>
		/// Labels the 8-connected blobs of non-zero mask pixels from 1 up (0 is background), in two
		/// passes over the image with merged equivalences.
		/// </summary>
		private static unsafe List<Blob> LabelBlobs(IppMemoryBitmap mask, IppImage labels, int totalPixels)
		{
			int width = mask.PixelWidth, height = mask.PixelHeight;
			var parent = new List<int> { 0 };

			int Find(int l)
			{
				while (parent[l] != l)
				{
					parent[l] = parent[parent[l]];
					l = parent[l];
				}
				return l;
			}

			void Union(int a, int b)
			{
				a = Find(a);
				b = Find(b);
				if (a < b) parent[b] = a;
				else if (b < a) parent[a] = b;
			}

			for (int y = 0; y < height; ++y)
			{
				byte* pm = (byte*)mask.BufferAt(0, y);
				int* pl = (int*)labels[0, y];
				int* up = y > 0 ? (int*)labels[0, y - 1] : null;
				for (int x = 0; x < width; ++x)
				{
					pl[x] = 0;
					if (pm[x] == 0)
						continue;
					int label = 0;
					if (x > 0 && pl[x - 1] != 0) label = pl[x - 1];
					if (up != null)
					{
						for (int dx = -1; dx <= 1; ++dx)
						{
							int xx = x + dx;
							if (xx < 0 || xx >= width || up[xx] == 0) continue;
							if (label == 0) label = up[xx];
							else Union(label, up[xx]);
						}
					}
					if (label == 0)
					{
						label = parent.Count;
						parent.Add(label);
					}
					pl[x] = label;
				}
			}

			var index = new Dictionary<int, int>();
			var left = new List<int>(); var top = new List<int>(); var right = new List<int>(); var bottom = new List<int>(); var area = new List<int>();
			for (int y = 0; y < height; ++y)
			{
				int* pl = (int*)labels[0, y];
				for (int x = 0; x < width; ++x)
				{
					if (pl[x] == 0)
						continue;
					int root = Find(pl[x]);
					if (!index.TryGetValue(root, out int i))
					{
						i = index.Count;
						index.Add(root, i);
						left.Add(x); top.Add(y); right.Add(x); bottom.Add(y); area.Add(0);
					}
					pl[x] = i + 1;
					left[i] = Math.Min(left[i], x); right[i] = Math.Max(right[i], x);
					bottom[i] = y;
					area[i]++;
				}
			}

			var blobs = new List<Blob>(index.Count);
			for (int i = 0; i < index.Count; ++i)
			{
				blobs.Add(new Blob(i + 1, new Int32Rect(left[i], top[i], right[i] - left[i] + 1, bottom[i] - top[i] + 1), area[i], totalPixels));
			}
			return blobs;
		}
	}
}
