/*
 * Opens a path for reading; a path containing ".zip/" names an entry inside an archive, which is
 * copied into a rewound memory stream so it outlives the disposed archive.
 */
using System.IO;
using System.IO.Compression;

namespace Telranix.SolneVo.Core.DataModel
{
	public static class DataItemHelper
	{
		public static Stream GetStream(string path)
		{
			int pos = path.IndexOf(".zip/");
			if (pos != -1)
			{
				// Example: "a.zip/b.txt" finds pos 1, giving archive "a.zip" and entry "b.txt".
				pos += 4;
				string zipPath = path.Substring(0, pos);
				pos++;
				string itemPath = path.Substring(pos, path.Length - pos);

				using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
				using (var zipArchive = new ZipArchive(fs, ZipArchiveMode.Read, true))
				using (var zipStream = zipArchive.GetEntry(itemPath).Open())
				{
					MemoryStream stream = new MemoryStream();
					zipStream.CopyTo(stream);
					stream.Seek(0, SeekOrigin.Begin);
					return stream;
				}
			}

			return new FileStream(path, FileMode.Open, FileAccess.Read);
		}
	}
}
