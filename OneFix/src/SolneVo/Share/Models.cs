using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using FlickrNet;

namespace SolneVo.Share.Models
{
	/// <summary>
	/// A step run on a file once it has been exported.
	/// </summary>
	public abstract class OfflineService
	{
		public abstract void Run(string path);
	}

	/// <summary>
	/// Opens a folder in the file explorer, selecting the exported file when it lies there.
	/// </summary>
	public class OpenSourceService : OfflineService
	{
		public OpenSourceService(string name, string arguments, string folder, int order)
		{
			Name = name;
			Arguments = arguments;
			Folder = folder;
			Order = order;
		}

		public string Name { get; }
		public string Arguments { get; }
		public string Folder { get; }
		public int Order { get; }

		public override void Run(string path)
		{
			string folder = string.IsNullOrEmpty(Folder) ? Path.GetDirectoryName(path) : Folder;
			if (string.IsNullOrEmpty(folder))
				return;

			string arguments = path != null && string.Equals(Path.GetDirectoryName(path), folder, StringComparison.OrdinalIgnoreCase)
				? "/select,\"" + path + "\""
				: "\"" + folder + "\"";
			Process.Start(new ProcessStartInfo("explorer.exe", arguments) { UseShellExecute = true });
		}
	}

	/// <summary>
	/// Format ("jpg", "png", "tif", "bmp") and JPEG quality (1-100) of a saved image.
	/// </summary>
	public class SaveOption
	{
		public string Format { get; set; } = "jpg";
		public int Quality { get; set; } = 90;
	}

	/// <summary>
	/// Export settings and the steps every export may run afterwards.
	/// </summary>
	public class ExportController
	{
		private readonly List<OfflineService> _offlineServices = new List<OfflineService>();

		public List<OfflineService> OfflineServices
		{
			get { return _offlineServices; }
		}
	}

	/// <summary>
	/// One export: the image is saved to Path with SaveOption, then each of Services runs on the
	/// saved file in order.
	/// </summary>
	public class ExportWork
	{
		public ExportWork(ExportController controller, string path, SaveOption saveOption, bool overwrite)
		{
			Controller = controller;
			Path = path;
			SaveOption = saveOption;
			Overwrite = overwrite;
		}

		public ExportController Controller { get; }
		public string Path { get; }
		public SaveOption SaveOption { get; }
		public bool Overwrite { get; }
		public List<OfflineService> Services { get; } = new List<OfflineService>();

		/// <summary>
		/// Runs the steps on the file at Path (which must exist by then).
		/// </summary>
		public void Run()
		{
			foreach (OfflineService service in Services)
				service.Run(Path);
		}
	}

	public enum ExifRead
	{
		None,
		Everyone,
		Friends,
		Family,
		FriendsAndFamily
	}

	/// <summary>
	/// Who may comment on and who may see an uploaded photo.
	/// </summary>
	public class Permissions
	{
		public Permissions(int commentLevel, int level, bool allowComments)
		{
			CommentLevel = commentLevel;
			Level = level;
			AllowComments = allowComments;
		}

		public int CommentLevel { get; }
		public int Level { get; }
		public bool AllowComments { get; }
	}

	/// <summary>
	/// What the user chose for the last photo-sharing upload; kept between uploads.
	/// </summary>
	public class FlickrSetting
	{
		public string OldSetName { get; set; }
		public string NewSetName { get; set; }
		public int CommentLevel { get; set; }
		public int Level { get; set; }
		public bool DisableComment { get; set; }
		public string ClassificationType { get; set; }
		public string ContentType { get; set; }
		public string SafetyLevel { get; set; }
		/// <summary>
		/// HiddenFromSearch names separated by ';'.
		/// </summary>
		public string SearchState { get; set; } = string.Empty;
	}

	/// <summary>
	/// Holds the photo-sharing settings and runs uploads into photo sets.
	/// </summary>
	public class FlickrController
	{
		private FlickrSetting _setting = new FlickrSetting();

		public FlickrSetting GetFlickrSetting()
		{
			return _setting;
		}

		public void SaveFlickrSetting(FlickrSetting setting)
		{
			_setting = setting ?? new FlickrSetting();
		}

		/// <summary>
		/// Uploads url into the set oldSetName, or into a new set newSetName. The upload goes
		/// through the FlickrNet client; its error is given back by the task.
		/// </summary>
		public Task<bool> UploadPhotoSetsAsync(string oldSetName, string newSetName, string url, Permissions permissions,
			ExifRead? exifRead, ContentType? contentType, SafetyLevel? safetyLevel, List<HiddenFromSearch> hiddenFromSearch,
			CancellationToken cancellationToken)
		{
			var completion = new TaskCompletionSource<bool>();
			if (cancellationToken.IsCancellationRequested || string.IsNullOrEmpty(url) || !File.Exists(url))
			{
				completion.SetResult(false);
				return completion.Task;
			}

			var flickr = new Flickr(null, null, null);
			Stream stream = File.OpenRead(url);
			flickr.UploadPictureAsync(stream, Path.GetFileName(url), Path.GetFileNameWithoutExtension(url), null, null,
				permissions == null || permissions.Level == 0, false, false,
				contentType ?? ContentType.Photo, safetyLevel ?? SafetyLevel.Safe,
				hiddenFromSearch != null && hiddenFromSearch.Count > 0 ? hiddenFromSearch[0] : HiddenFromSearch.None,
				result =>
				{
					stream.Dispose();
					if (result.HasError)
						completion.SetException(result.Error);
					else
						completion.SetResult(true);
				});
			return completion.Task;
		}
	}

	/// <summary>
	/// The image handed to the print-product dialog.
	/// </summary>
	public class PhotoPrintController
	{
		public BitmapSource Image { get; private set; }

		public void LoadImage(BitmapSource image)
		{
			Image = image;
		}
	}

	/// <summary>
	/// Share and print preferences.
	/// </summary>
	public class OneFixSettings
	{
		/// <summary>
		/// True when the full-screen preview is on; share dialogs are then owned by it.
		/// </summary>
		public bool PreviewWindow { get; set; }

		/// <summary>
		/// PageOrientation value of the last print.
		/// </summary>
		public int ExportPdfPageOrientation { get; set; }

		public Thickness ExportPdfPageMargins { get; set; } = new Thickness(48);

		public string ExportFormat { get; set; } = "jpg";

		public int ExportQuality { get; set; } = 90;
	}

	/// <summary>
	/// An image shown by the shell.
	/// </summary>
	public class ImageViewModel
	{
		public ImageViewModel(EditableImage currentImage)
		{
			CurrentImage = currentImage;
		}

		public EditableImage CurrentImage { get; }
	}

	/// <summary>
	/// A bitmap that can be written to a file; the encoder follows the file's extension.
	/// </summary>
	public class EditableImage
	{
		public EditableImage(BitmapSource bitmap)
		{
			Bitmap = bitmap;
		}

		public BitmapSource Bitmap { get; set; }

		public void Save(string path)
		{
			Save(path, new SaveOption { Format = Path.GetExtension(path).TrimStart('.') });
		}

		public void Save(string path, SaveOption option)
		{
			BitmapEncoder encoder;
			switch ((option?.Format ?? "jpg").ToLowerInvariant())
			{
				case "png":
					encoder = new PngBitmapEncoder();
					break;
				case "tif":
				case "tiff":
					encoder = new TiffBitmapEncoder();
					break;
				case "bmp":
					encoder = new BmpBitmapEncoder();
					break;
				default:
					encoder = new JpegBitmapEncoder { QualityLevel = option?.Quality ?? 90 };
					break;
			}
			encoder.Frames.Add(BitmapFrame.Create(Bitmap));
			using (FileStream stream = File.Create(path))
			{
				encoder.Save(stream);
			}
		}
	}

	/// <summary>
	/// File rules of the share targets.
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// The extension a shared copy gets: formats the targets cannot take (raw, tiff, psd...)
		/// become ".jpg"; ".jpeg", ".jpg" and ".png" stay.
		/// </summary>
		public static string GetShareExtension(string ext)
		{
			string lower = (ext ?? string.Empty).ToLowerInvariant();
			if (lower == ".jpg" || lower == ".jpeg" || lower == ".png")
				return ext;
			return ".jpg";
		}

		/// <summary>
		/// A copy of the common options for the export at index (0 is the first).
		/// </summary>
		public static SaveOption MakeSaveOption(SaveOption common, int index)
		{
			return new SaveOption { Format = common?.Format ?? "jpg", Quality = common?.Quality ?? 90 };
		}
	}
}
