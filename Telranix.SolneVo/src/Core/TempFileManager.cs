/*
 * Tracks temporary file paths under a lock and deletes them all when cleared, disposed or
 * finalized. Creation helpers either let the system create a file or only build a unique path in
 * the application temp folder, and they register the path either way. Callers can also add or
 * withdraw paths directly. Deletion errors are swallowed, so one file that cannot be deleted does
 * not stop the rest.
 */
namespace Telranix.SolneVo.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	public class TempFileManager : IDisposable
	{
		private readonly List<string> _tempFilesToDelete = new List<string>();
		private readonly object _lock = new object();

		public void AddFileToDelete(string tempFileName)
		{
			lock (_lock)
			{
				_tempFilesToDelete.Add(tempFileName);
			}
		}

		public void RemoveFileToDelete(string tempFileName)
		{
			lock (_lock)
			{
				_tempFilesToDelete.Remove(tempFileName);
			}
		}

		public string CreateNewTempFile()
		{
			// Path.GetTempFileName creates an empty file on disk, so the file already exists when
			// it is registered.
			var tempFileName = Path.GetTempFileName();
			lock (_lock)
			{
				_tempFilesToDelete.Add(tempFileName);
			}
			return tempFileName;
		}

		public string CreateNewAppTempFile()
		{
			var tempFolder = DirectoryHelper.TempPath;
			// Only a path is built here; no file is created, so the caller writes it.
			var tempFileName = Path.GetFileName(Path.GetRandomFileName());
			var newPathTempFile = Path.Combine(tempFolder, tempFileName);
			lock (_lock)
			{
				_tempFilesToDelete.Add(newPathTempFile);
			}
			return newPathTempFile;
		}

		public string CreateNewAppTempFileFromExt(string ext)
		{
			var tempFolder = DirectoryHelper.TempPath;
			var tempFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
			var newPathTempFile = Path.Combine(tempFolder, tempFileName + ext);
			lock (_lock)
			{
				_tempFilesToDelete.Add(newPathTempFile);
			}
			return newPathTempFile;
		}

		/// <summary>
		/// _ext overrides the original extension. For example, report.pdf maps to report.pdf in the
		/// temp folder, then report-2.pdf through report-99.pdf if those names are taken, and after
		/// that to a random name.
		/// </summary>
		public string CreateNewAppTempFileFromFileName(string originalFile, string _ext = null)
		{
			var ext = _ext ?? Path.GetExtension(originalFile);
			var tempFolder = DirectoryHelper.TempPath;
			var tempFileNameWithoutExt = Path.GetFileNameWithoutExtension(originalFile);
			var tempFileName = Path.Combine(tempFolder, tempFileNameWithoutExt + ext);

			// If the original filename is free don't add a number at the end
			if (!File.Exists(tempFileName))
			{
				lock (_lock)
				{
					_tempFilesToDelete.Add(tempFileName);
				}
				return tempFileName;
			}

			// If the filename already exists add a number to it and loop until it's a free.
			for (var number = 2; number < 100; number++)
			{
				tempFileName = Path.Combine(tempFolder, $"{tempFileNameWithoutExt}-{number}{ext}");
				if (!File.Exists(tempFileName))
				{
					lock (_lock)
					{
						_tempFilesToDelete.Add(tempFileName);
					}
					return tempFileName;
				}
			}

			// If all 100 temp files exists already just create a random one
			return CreateNewAppTempFileFromExt(ext);
		}

		public void AddTempFile(string path)
		{
			lock (_lock)
			{
				_tempFilesToDelete.Add(path);
			}
		}

		/// <summary>
		/// Entries stay in the list after deletion, so a later call retries them; a failed delete
		/// is ignored.
		/// </summary>
		public void Clear()
		{
			// Clean used tempfiles
			lock (_lock)
			{
				foreach (string tempFile in _tempFilesToDelete)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch { }
				}
			}
		}

		#region IDisposable
		public void Dispose()
		{
			Clear();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs only when Dispose was not called, since Dispose suppresses finalization.
		/// </summary>
		~TempFileManager()
		{
			Clear();
		}

		#endregion
	}
}
