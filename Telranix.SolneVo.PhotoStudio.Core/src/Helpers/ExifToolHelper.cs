/*
 * Runs the exiftool.exe that sits beside the application as a hidden child process to read and
 * write image metadata. A single shared instance, built by the static constructor, finds the
 * executable path once. Each method then starts a new process with its arguments joined into one
 * command-line string. Reading methods capture standard output as a stream, as a string, or as a
 * tag dictionary parsed from exiftool's short-name listing. Writing methods wait up to 30 seconds
 * for the process to exit and then delete the backup copy that exiftool leaves with an "_original"
 * suffix.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Helpers
{
	using Telranix.SolneVo.Core;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Threading.Tasks;

	public class ExifToolHelper
	{
		/// <summary>
		/// Created once in the static constructor, so exiftool.exe is looked for only when the type
		/// is first initialized; a file added later is not found.
		/// </summary>
		private static readonly ExifToolHelper _instance;

		private Version _version;

		public StreamReader LoadInformation;

		private readonly string _path;

		public static ExifToolHelper Instance => _instance;

		private ExifToolHelper()
		{
			_path = System.IO.Path.Combine(DirectoryHelper.AppDirectory, "exiftool.exe");
			// A missing file leaves _path null, and IsPresent tests exactly that.
			if (!File.Exists(Path))
			{
				_path = null;
			}
		}

		public string Path => _path;

		public bool IsPresent => Path != null;

		public Version Version
		{
			get
			{
				// The value is parsed from a fixed string and then cached; the executable is never
				// asked for its version.
				if (_version == null)
				{
					Version.TryParse("12.94", out _version);
				}
				return _version;
			}
		}

		public StreamReader LoadExifTool(string[] args, string fileName)
		{
			using (Process process = new())
			{
				process.StartInfo.FileName = Path;
				// The args are joined with spaces and only the file name is quoted, so any arg
				// that contains spaces must carry its own quotes.
				process.StartInfo.Arguments = $"-charset latin {string.Join(" ", args)} \"{fileName}\"";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				// Output is decoded as Latin-1 to match the -charset latin option passed to
				// exiftool.
				process.StartInfo.StandardOutputEncoding = Encoding.GetEncoding("ISO-8859-1");
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				// The reader is also stored in the public LoadInformation field, so the most
				// recent stream can be reached there as well.
				LoadInformation = process.StandardOutput;
				return LoadInformation;
			}
		}

		public void ExifRotate(string fullName, int exfivalue)
		{
			using Process process = new();
			process.StartInfo.FileName = Path;
			// The # suffix makes exiftool take the numeric orientation code rather than its text
			// form.
			process.StartInfo.Arguments = $" -orientation#={exfivalue} \"{fullName}\" ";
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.Start();
			process.WaitForExit(30000);
			// When exiftool writes a file in place, it keeps the unmodified file as the name plus
			// _original; deleting that copy leaves only the edited image.
			File.Delete(fullName + "_original");
		}

		public void ExifRating(string fullName, int rating)
		{
			using (Process process = new())
			{
				process.StartInfo.FileName = Path;
				process.StartInfo.Arguments = $" -rating={rating} \"{fullName}\" ";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				process.WaitForExit(30000);
				File.Delete(fullName + "_original");
			}
		}

		public async Task<string> GetStringAsync(string arguments)
		{
			// Unlike the other methods, this one checks for the executable first and throws
			// FileNotFoundException if it is missing.
			if (!IsPresent)
			{
				throw new FileNotFoundException("exiftool.exe not found.");
			}
			using Process p = new();
			p.StartInfo.FileName = _path;
			p.StartInfo.Arguments = " -charset latin " + arguments.ToString();
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.CreateNoWindow = true;
			p.Start();
			// Output is read to the end before WaitForExit, so the child process cannot block on a
			// full output pipe.
			string output = await p.StandardOutput.ReadToEndAsync();
			Encoding encIso = Encoding.GetEncoding("ISO-8859-1");
			Encoding utf8 = Encoding.UTF8;
			byte[] utf8Bytes = utf8.GetBytes(output);
			// The text is re-encoded from UTF-8 bytes into ISO-8859-1, so characters outside
			// Latin-1 do not survive unchanged in the returned string.
			byte[] isoBytes = Encoding.Convert(utf8, encIso, utf8Bytes);
			string isoText = encIso.GetString(isoBytes);
			p.WaitForExit();
			p.Close();
			return isoText;
		}

		public async Task<Dictionary<string, string>> GetAllTags(string fileName)
		{
			Dictionary<string, string> exifInfos = new();
			string fileInfo = await GetStringAsync("-s \"" + fileName + "\"");
			// With -s, exiftool prints short tag names. Each CRLF-separated line, such as
			// "ImageWidth : 4000", is split at its first colon into key "ImageWidth" and value
			// "4000". Lines without a colon are dropped.
			string[] infos = fileInfo.Split(new string[1]
			{
				"\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string info in infos)
			{
				int index = info.IndexOf(':');
				if (index != -1)
				{
					// Dictionary.Add throws if the same tag name appears twice in the output.
					exifInfos.Add(info.Substring(0, index).Trim(), info.Substring(index + 1).Trim());
				}
			}
			return exifInfos;
		}

		public bool Execute(string arguments)
		{
			using Process process = new();
			process.StartInfo.FileName = Path;
			process.StartInfo.Arguments = arguments.ToString();
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.Start();
			// Returns true only if exiftool exited within 30 seconds; the exit code is not
			// checked.
			return process.WaitForExit(30000);
		}

		public string GetString(string arguments)
		{
			Process process = new()
			{
				StartInfo =
				{
					FileName = Path,
					Arguments = arguments.ToString(),
					UseShellExecute = false,
					RedirectStandardOutput = true,
					StandardOutputEncoding = Encoding.UTF8,
					CreateNoWindow = true
				}
			};
			process.Start();
			// Unlike GetStringAsync, output here is decoded as UTF-8 and no -charset option is
			// added.
			string result = process.StandardOutput.ReadToEnd();
			process.WaitForExit(30000);
			process.Close();
			return result;
		}

		public void CopyMetaDataOld(string pathSource, string pathDestination, string args, string removeArgs)
		{
			using (Process process = new())
			{
				string dateformat = "yyyy:MM:dd HH:mm:ss";
				DateTime dateTime = DateTime.Now;
				process.StartInfo.FileName = Path;
				// -m lets exiftool continue past minor errors. All tags are copied from the source
				// except the thumbnail, and keyword, subject and artist tags are emptied before
				// args. The modify date is set to the current local time in EXIF's colon-separated
				// format.
				process.StartInfo.Arguments = $"-charset latin -m -tagsFromFile \"{pathSource}\" -all:all --thumbnailimage {removeArgs} -m  -Keywords=\"\" -Subject=\"\" -Artist=\"\" -XMP-dc:creator=\"\" -XMP-dc:subject=\"\" {args} -modifydate=\"{dateTime.ToString(dateformat)}\" -orientation#=1 -creatortool=\"solneVo Photo Studio 12\" -software=\"solneVo Photo Studio 12\"  \"{pathDestination}\" ";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				process.WaitForExit(30000);
			}
			try
			{
				// Any error while deleting the backup is swallowed, so this step never throws.
				File.Delete(pathDestination + "_original");
			}
			catch (Exception)
			{
			}
		}

		public void CopyMetaData(string pathSource, string pathDestination)
		{
			using (Process process = new())
			{
				process.StartInfo.FileName = Path;
				// Performs the same copy as CopyMetaDataOld, but without clearing tags, without
				// extra arguments and without a new modify date; orientation is still reset to 1.
				process.StartInfo.Arguments = $"-charset latin -m -tagsFromFile \"{pathSource}\" -all:all --thumbnailimage -m  -orientation#=1 -creatortool=\"solneVo Photo Studio 12\" -software=\"solneVo Photo Studio 12\"  \"{pathDestination}\" ";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				process.WaitForExit(30000);
			}
			try
			{
				File.Delete(pathDestination + "_original");
			}
			catch (Exception)
			{
			}
		}

		public void SaveMetaData(string pathDestination, string args)
		{
			using (Process process = new())
			{
				string dateformat = "yyyy:MM:dd HH:mm:ss";
				DateTime dateTime = DateTime.Now;
				process.StartInfo.FileName = Path;
				// Writes into the destination file itself instead of copying from another file;
				// keyword and subject tags are emptied ahead of args.
				process.StartInfo.Arguments = $"-charset latin  -m  -Keywords=\"\" -Subject=\"\" -XMP-dc:subject=\"\" {args} -modifydate=\"{dateTime.ToString(dateformat)}\" -orientation#=1 -creatortool=\"solneVo Photo Studio 12\" -software=\"solneVo Photo Studio 12\" \"{pathDestination}\" ";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.Start();
				process.WaitForExit(30000);
			}
			try
			{
				File.Delete(pathDestination + "_original");
			}
			catch (Exception)
			{
			}
		}

		static ExifToolHelper()
		{
			// Runs once, before the class is first used, so every caller gets this same instance.
			_instance = new ExifToolHelper();
		}
	}
}
