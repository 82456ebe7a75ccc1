/*
 * Holds descriptive metadata for one photo, such as pixel size, file details, camera and lens
 * settings, text tags and capture date, in plain settable properties with no validation. Three
 * read-only members compute values from the stored ones: an orientation class from width and
 * height, an exposure value from aperture, shutter time and ISO, and a caption text. Nullable
 * fields mark settings that may be absent, and the computed members skip them or return null when
 * they are missing.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
	public class PhotoInformation
	{
		private int width;
		private int height;
		private int fileSize;
		private int bitDepth;
		private string fileType;
		private string author;
		private string camera;
		private string lens;
		private int? isoSpeed;
		private double? focalLength;
		private double? focalLength35mm;
		private double? exposureTime;
		private ushort? exposureProgram;
		private ushort? flash;
		private double? fNumber;
		private string title;
		private string description;
		private DateTime? dateTaken;
		private string fileName;
		private string[] keywords;
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		/// <summary>
		/// Equal sides give Square, or Unset when both are 0. A wider image stays Landscape while
		/// its width is under twice its height, so 3999x2000 is Landscape and 4000x2000 is
		/// Panoramic. Every other case falls to Portrait.
		/// </summary>
		public ImageOrientation Orientation
		{
			get
			{
				if (Width == Height)
				{
					if (Width == 0)
					{
						return ImageOrientation.Unset;
					}

					return ImageOrientation.Square;
				}

				if (Width > Height)
				{
					if (Width < 2 * Height)
					{
						return ImageOrientation.Landscape;
					}

					return ImageOrientation.Panoramic;
				}

				return ImageOrientation.Portrait;
			}
		}

		public int FileSize
		{
			get
			{
				return fileSize;
			}
			set
			{
				fileSize = value;
			}
		}

		public int BitDepth
		{
			get
			{
				return bitDepth;
			}
			set
			{
				bitDepth = value;
			}
		}

		public string FileType
		{
			get
			{
				return fileType;
			}
			set
			{
				fileType = value;
			}
		}

		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				author = value;
			}
		}

		public string Camera
		{
			get
			{
				return camera;
			}
			set
			{
				camera = value;
			}
		}

		public string Lens
		{
			get
			{
				return lens;
			}
			set
			{
				lens = value;
			}
		}

		public int? ISOSpeed
		{
			get
			{
				return isoSpeed;
			}
			set
			{
				isoSpeed = value;
			}
		}

		public double? FocalLength
		{
			get
			{
				return focalLength;
			}
			set
			{
				focalLength = value;
			}
		}

		public double? FocalLength35mm
		{
			get
			{
				return focalLength35mm;
			}
			set
			{
				focalLength35mm = value;
			}
		}

		public double? ExposureTime
		{
			get
			{
				return exposureTime;
			}
			set
			{
				exposureTime = value;
			}
		}

		public ushort? ExposureProgram
		{
			get
			{
				return exposureProgram;
			}
			set
			{
				exposureProgram = value;
			}
		}

		public ushort? Flash
		{
			get
			{
				return flash;
			}
			set
			{
				flash = value;
			}
		}

		public double? FNumber
		{
			get
			{
				return fNumber;
			}
			set
			{
				fNumber = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public DateTime? DateTaken
		{
			get
			{
				return dateTaken;
			}
			set
			{
				dateTaken = value;
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}

		public string[] Keywords
		{
			get
			{
				return keywords;
			}
			set
			{
				keywords = value;
			}
		}

		/// <summary>
		/// Computes log2(N²/t), then subtracts log2(ISO/100) when ISO is known, so ISO 100 adds no
		/// shift. For example, f/8 at 1/125 s gives log2(64 × 125) = log2(8000) ≈ 12.97, and at ISO
		/// 400 the result drops by 2 to about 10.97. Without both aperture and time the result is
		/// null.
		/// </summary>
		public double? ExposureValue
		{
			get
			{
				if (FNumber.HasValue && ExposureTime.HasValue)
				{
					double ev = FNumber.Value * FNumber.Value / ExposureTime.Value;
					ev = Math.Log(ev) / Math.Log(2.0);
					if (ISOSpeed.HasValue)
					{
						ev -= Math.Log(ISOSpeed.Value / 100.0) / Math.Log(2.0);
					}

					return ev;
				}

				return null;
			}
		}

		/// <summary>
		/// Camera and lens each take their own line when non-empty. The settings follow on a last
		/// line joined by " · ", with no trailing newline. When nothing is set, the result is an
		/// empty string.
		/// </summary>
		public override string ToString()
		{
			var builder = new System.Text.StringBuilder();
			if (!string.IsNullOrEmpty(Camera))
			{
				builder.AppendLine(Camera);
			}

			if (!string.IsNullOrEmpty(Lens))
			{
				builder.AppendLine(Lens);
			}

			var list = new System.Collections.Generic.List<string>();
			if (FocalLength.HasValue)
			{
				// F0 rounds the focal length to whole millimetres, while the aperture keeps one
				// decimal, as in ƒ/5.6.
				list.Add($"{FocalLength:F0} mm");
			}

			if (FNumber.HasValue)
			{
				list.Add($"ƒ/{FNumber:F1}");
			}

			if (ExposureTime.HasValue)
			{
				// Times of one second or longer print as whole seconds. Shorter times print as a
				// reciprocal, so 0.004 prints "1/250 sec". Negative times add nothing.
				if (ExposureTime.Value >= 1.0)
				{
					list.Add($"{ExposureTime:F0} sec");
				}
				else if (ExposureTime.Value >= 0.0)
				{
					list.Add($"1/{1.0 / ExposureTime:F0} sec");
				}
			}

			if (ISOSpeed.HasValue)
			{
				list.Add($"ISO {ISOSpeed}");
			}

			var settingsLine = string.Join(" · ", list);
			if (!string.IsNullOrEmpty(settingsLine))
			{
				builder.Append(settingsLine);
			}

			return builder.ToString();
		}
	}
}
