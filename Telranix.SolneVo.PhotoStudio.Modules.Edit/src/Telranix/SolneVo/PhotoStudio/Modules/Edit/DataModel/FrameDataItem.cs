using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel {
	// <summary>
	//     Describes a Frame thumbnail item.
	// </summary>
	public class FrameDataItem : DataItem {
		// <summary>
		//     Search path for the RenderManagers.
		// </summary>
		public static string[] SearchPaths = new string []{ Path.Combine(DirectoryHelper.ModulesDirectory, "Edit", "Assets", "Frames") };

		// <summary>
		//     Default thumbnail size.
		// </summary>
		public readonly ImageLength ThumbnailSize;

		JsonFrame description;

		// <summary>
		//     Get search paths.
		// </summary>
		protected override string[] GetSearchPaths() => SearchPaths;

		// <summary>
		//     Gets the <see cref="JsonFrame" /> corresponding to this frame.
		// </summary>
		JsonFrame GetDescription() {
			// The file is read and parsed only on first use; the result is cached.
			if(description==null) {
				string fullPath = FullPath;
				string input = File.ReadAllText(fullPath);
				description  = JsonConvert.DeserializeObject<JsonFrame>(input);
				string directoryName = Path.GetDirectoryName(fullPath);
				// Side image paths in the file are relative to the frame file's folder and are
				// made full here.
				if(description.Left!=null)
					description.Left.ImagePath = Path.Combine(directoryName, description.Left.ImagePath);
				if(description.Top!=null)
					description.Top.ImagePath = Path.Combine(directoryName, description.Top.ImagePath);
				if(description.Right!=null)
					description.Right.ImagePath = Path.Combine(directoryName, description.Right.ImagePath);
				if(description.Bottom!=null)
					description.Bottom.ImagePath = Path.Combine(directoryName, description.Bottom.ImagePath);
			}
			return description;
		}

		// <summary>
		//     Initializes a new instance of the <see cref="FrameDataItem" /> class.
		// </summary>
		public FrameDataItem(string uniqueId, string fileName): base(uniqueId, fileName, uniqueId) {
			// Thumbnails are sized at 160 on their long edge.
			ThumbnailSize = new ImageLength(ImageLengthType.LongEdge, 160.0, true);
		}

		// <summary>
		//     Create thumbnails, in a new thread/task.
		// </summary>
		protected override async Task<BitmapSource> GetThumbnailAsync() {
			string directoryName = Path.GetDirectoryName(FullPath);
			string path = Path.Combine(directoryName, "preview.jpg");
			// A JPEG preview is preferred; a PNG is used when no JPEG exists.
			if(!File.Exists(path))
				path = Path.Combine(directoryName, "preview.png");
			ThumbnailBitmap result = await ThumbnailService.GetThumbnailAsync(path, ThumbnailSize, ThumbnailOptions.VerticalMirror);
			return result;
		}

		// <summary>
		//     Transforms and scales the sides to fit on the given image size.
		// </summary>
		public FrameSide[] GetSides(Int32Size imageSize, int rotation, double scaleFactor, out double scale) {
			GetDescription();
			int halvings = 0;
			scale = 1.0;
			FrameSide[] rotatedSides = new FrameSide[4] {
				description.Left,
				description.Top,
				description.Right,
				description.Bottom
			};
			// Rotation is reduced to quarter turns in 0..3; for example -90 gives -1, then 3.
			// Values that are not multiples of 90 are truncated toward zero.
			rotation = rotation / 90 % 4;
			if(rotation<0)
				rotation+=4;
			// Each quarter turn shifts every side one slot forward, so the former bottom becomes
			// the left.
			for(int i = 0; i<rotation; i++) {
				FrameSide lastSide = rotatedSides[3];
				rotatedSides[3] = rotatedSides[2];
				rotatedSides[2] = rotatedSides[1];
				rotatedSides[1] = rotatedSides[0];
				rotatedSides[0] = lastSide;
			}
			FrameSide[] scaledSides = new FrameSide[4];
			for(int j = 0; j<4; j++) {
				// All four result entries are always non-null, even for sides the frame does not
				// define; those keep zero sizes.
				scaledSides[j] = new FrameSide();
				if (rotatedSides[j]!=null)
					scaledSides[j].ImagePath = rotatedSides[j].ImagePath;
			}
			// Each pass halves the side sizes (1, 0.5, 0.25, ...) and then computes the scale
			// needed to stretch them over the image; looping stops once that scale is at least
			// 0.5.
			do {
				scale = System.Math.Pow(0.5, halvings++);
				int widestSide = 0;
				for(int k = 0; k<4; k++) {
					if(rotatedSides[k]!=null) {
						// Sizes round up and opaque widths round down, so the scaled opaque part
						// never exceeds the scaled side.
						scaledSides[k].Width = (int)System.Math.Ceiling((double)rotatedSides[k].Width*scale);
						scaledSides[k].Height = (int)System.Math.Ceiling((double)rotatedSides[k].Height*scale);
						scaledSides[k].OpaqueWidth = (int)System.Math.Floor((double)rotatedSides[k].OpaqueWidth*scale);
						widestSide = System.Math.Max(widestSide, scaledSides[k].Width);
					}
				}
				// Left and right span the image height, top and bottom span its width, each less
				// the opaque widths of the two perpendicular sides. Example: height 1000, widest
				// side 600, opaque widths 50 and 50 give 1000/500 = 2.
				double leftScale = ((rotatedSides[0]==null) ? 0.0 : ((double)imageSize.Height/(double)(widestSide-scaledSides[1].OpaqueWidth-scaledSides[3].OpaqueWidth)));
				double topScale = ((rotatedSides[1]==null) ? 0.0 : ((double)imageSize.Width/(double)(widestSide-scaledSides[0].OpaqueWidth-scaledSides[2].OpaqueWidth)));
				double rightScale = ((rotatedSides[2]==null) ? 0.0 : ((double)imageSize.Height/(double)(widestSide-scaledSides[1].OpaqueWidth-scaledSides[3].OpaqueWidth)));
				double bottomScale = ((rotatedSides[3]==null) ? 0.0 : ((double)imageSize.Width/(double)(widestSide-scaledSides[0].OpaqueWidth-scaledSides[2].OpaqueWidth)));
				// The largest needed scale wins, so every side covers its edge; scaleFactor then
				// multiplies it.
				scale = System.Math.Max(System.Math.Max(leftScale, rightScale), System.Math.Max(topScale, bottomScale))*scaleFactor;
			} while(scale<0.5);
			// The out scale is the one from the last pass and applies to the sizes in the returned
			// array.
			return scaledSides;
		}

		// <summary>
		//     Get a value indicating if the frame should be rotated to its original orientation before applying it.
		// </summary>
		public bool CanRotate => GetDescription().CanRotate;

		// <summary>
		//     Get a value indicating if the frame sides could be colorized.
		// </summary>
		public bool CanColorize => GetDescription().CanColorize;

		// <summary>
		//     Get a value indicating if the frame could be overlapping the image/background.
		// </summary>
		public bool DontOverlap => GetDescription().DontOverlap;

		// <summary>
		//     Describes a Frame description json file.
		// </summary>
		public class JsonFrame {
			int version;
			bool canRotate;
			bool canColorize;
			bool dontOverlap;
			FrameSide left;
			FrameSide top;
			FrameSide right;
			FrameSide bottom;

			// <summary>
			//     Describes the version of the Json file; defaults to 1
			// </summary>
			[System.ComponentModel.DefaultValueAttribute(1)]
			public int Version {
				get {
					return version;
				}
				set {
					version = value;
				}
			}

			// <summary>
			//     Get a value indicating if the frame, when applied, should be rotated to its original orientation.
			// </summary>
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool CanRotate {
				get {
					return canRotate;
				}
				set {
					canRotate = value;
				}
			}

			// <summary>
			//     Get a value indicating if the frame sides could be colorized.
			// </summary>
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool CanColorize {
				get {
					return canColorize;
				}
				set {
					canColorize = value;
				}
			}

			// <summary>
			//     Get a value indicating if the frame could be overlapping the image/background.
			// </summary>
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool DontOverlap {
				get {
					return dontOverlap;
				}
				set {
					dontOverlap = value;
				}
			}

			// <summary>
			//     Gets or sets the left side.
			// </summary>
			public FrameSide Left {
				get {
					return left;
				}
				set {
					left = value;
				}
			}

			// <summary>
			//     Gets or sets the top side.
			// </summary>
			public FrameSide Top {
				get {
					return top;
				}
				set {
					top = value;
				}
			}

			// <summary>
			//     Gets or sets the right side.
			// </summary>
			public FrameSide Right {
				get {
					return right;
				}
				set {
					right = value;
				}
			}

			// <summary>
			//     Gets or sets the bottom side.
			// </summary>
			public FrameSide Bottom {
				get {
					return bottom;
				}
				set {
					bottom = value;
				}
			}

			// <summary>
			//     Initializes a new instance of the <see cref="JsonFrame" /> class.
			// </summary>
			public JsonFrame() {
				// A file with no version field keeps version 1.
				version = 1;
			}
		}
	}
}
