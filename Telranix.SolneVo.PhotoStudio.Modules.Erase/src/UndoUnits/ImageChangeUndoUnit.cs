using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits
{
	/// <summary>
	/// Captures a rectangle of the image so it can be swapped back in on undo or redo. Old pixels
	/// go to a temp TIFF; new pixels stay in memory until the first swap.
	/// </summary>
	public class ImageChangeUndoUnit : UndoUnit
	{
		/// <summary>
		/// Shared by all instances, so the undo folder is emptied only once per process, when the
		/// first unit is built.
		/// </summary>
		private static bool _newSession = true;

		protected readonly EraseViewModel _vm;
		private string _undoFile;
		private Int32Rect _destinationRect;
		private bool _isFirstRedo;

		private BitmapSource _redoImage;
		private bool _firstRedo;

		internal Int32Rect GetRegion()
		{
			return _destinationRect;
		}

		public bool IsFirstRedo
		{
			get
			{
				return _isFirstRedo;
			}

			set
			{
				_isFirstRedo = value;
			}
		}

		/// <summary>
		/// This undounit stores the given rect
		/// </summary>
		/// <param name="vm"></param>
		/// <param name="sourceRect">The rect from the original spcae</param>
		/// <param name="source"></param>
		/// <param name="destinationX">The position of the new rect in the target space</param>
		/// <param name="destinationY">The position of the new rect in the target space</param>
		/// <param name="isNewValue">the rect that created is the new value</param>
		public ImageChangeUndoUnit(EraseViewModel vm, Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY, bool isNewValue)
		{
			// This is the first instance of this undo since the app was started
			if (_newSession)
			{
				// Clear out a previous session of this process id
				FileHelper.TryDeleteUnique(Directory.GetFiles(GetTempFilePath()));
				_newSession = false;
			}

			// Only when both width and height are non-positive is the rect read as "whole image".
			// A zero width with a positive height is kept as it is.
			if (sourceRect.Width <= 0 && sourceRect.Height <= 0)
			{
				sourceRect.Width = source.PixelWidth;
				sourceRect.Height = source.PixelHeight;
			}

			_vm = vm;
			_destinationRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
			// Crops only when the rect differs from the full bounds, so a whole-image capture is
			// used without a crop.
			if (sourceRect != source.Bounds())
			{
				source = new CroppedBitmap(source, sourceRect);
			}

			if (isNewValue)
			{
				_redoImage = source;
			}
			else
			{
				_undoFile = GetUndoFilename(".tif");
				source.SaveTiff(_undoFile, TiffCompressOption.None);
			}
			// A unit holding the old value starts with a pending skip, because the image already
			// shows the new pixels when it is pushed.
			_isFirstRedo = !isNewValue;
		}

		public override void Redo()
		{
			base.Redo();
			RedoOrUndo();
		}

		protected override void Dispose(bool disposing)
		{
			// Removes only the file currently held. The in-memory redo image has no file to
			// delete.
			FileHelper.TryDeleteUnique(_undoFile);

			base.Dispose(disposing);
		}

		/// <summary>
		/// get a unique filename in the undo folder, whit the correct extension
		/// </summary>
		/// <param name="extension">the extensionthe file should get</param>
		/// <returns>the created filepath</returns>
		private string GetUndoFilename(string extension)
		{
			var undoFolder = GetTempFilePath();
			var counter = 0;
			string filename;

			// Tries up to 10 random names and throws if all of them exist. A name is only checked
			// for existence, not reserved.
			do
			{
				filename = Path.Combine(undoFolder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + extension);

				if (!File.Exists(filename))
				{
					break;
				}
			}
			while (++counter != 10);

			if (counter == 10)
			{
				throw new IOException("No unique temporary filename is available.");
			}

			return filename;
		}

		/// <summary>
		/// get path for the undofolder, and if not there creates a new one 
		/// </summary>
		/// <returns>the path to the undo folder</returns>
		private string GetTempFilePath()
		{
			var tempPath = Path.Combine(Path.GetTempPath(), "Eraser", "Undo", Environment.ProcessId.ToString());
			Directory.CreateDirectory(tempPath);

			return tempPath;
		}

		/// <summary>
		/// Each call saves the pixels now in the region to a new file, then writes the stored
		/// pixels back. The new file becomes the stored state, so undo and redo alternate through
		/// the same routine.
		/// </summary>
		private void RedoOrUndo()
		{
			if (_isFirstRedo)
			{
				_isFirstRedo = false;

				return;
			}

			// This must run before the write-back, or the file would hold the restored pixels
			// instead of the ones being replaced.
			var redoFilename = GetUndoFilename(".tif");
			CopySourceRectTo(_vm.Image, redoFilename, _destinationRect);

			if (_redoImage != null)
			{
				// Freezes the _redoImage.
				_redoImage.Freeze();
				_vm.Image.WritePixels(_redoImage.Bounds(), _redoImage, _destinationRect.X, _destinationRect.Y);

				_redoImage = null;
			}
			else
			{
				using (FileStream stream = new FileStream(_undoFile, FileMode.Open, FileAccess.Read))
				{
					var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
					BitmapSource bitmapSource = decoder.Frames[0];

					// A TIFF may decode to a different pixel format from the live image, and the
					// formats must match before the pixels are written.
					if (bitmapSource.Format != _vm.Image.Format)
					{
						bitmapSource = new IppFormatConvertedBitmap(bitmapSource, _vm.Image.Format);
					}

					_vm.Image.WritePixels(bitmapSource.Bounds(), bitmapSource, _destinationRect.X, _destinationRect.Y);
				}

				// The old file is deleted only after it has been read back. Its path is then
				// replaced by the file just saved.
				FileHelper.TryDeleteUnique(_undoFile);
			}

			_undoFile = redoFilename;

		}

		public override void Undo()
		{
			base.Undo();
			RedoOrUndo();
		}

		/// <summary>
		/// Failures are swallowed. A later swap that cannot open this file will throw there
		/// instead.
		/// </summary>
		private void CopySourceRectTo(WriteableBitmap source, string destination, Int32Rect sourceRect, TiffCompressOption compression = TiffCompressOption.Default)
		{
			try
			{
				new CroppedBitmap(source, sourceRect).SaveTiff(destination, compression);
			}
			catch (Exception)
			{
				// can throw other exceptions
			}
		}
	}
}
