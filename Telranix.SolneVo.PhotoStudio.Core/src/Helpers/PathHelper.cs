/*
 * Static helpers that check and normalize Windows-style paths, using the platform's lists of
 * invalid characters, which the static constructor captures once.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Helpers
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	public static class PathHelper
	{
		public static readonly char[] InvalidPathChars;

		public static readonly char[] InvalidFileNameChars;

		public static bool AnyPathHasIllegalCharacters(string path, bool checkAdditional = false)
		{
			// When checkAdditional is set, * and ? also count as illegal characters.
			return path.IndexOfAny(InvalidPathChars) >= 0 || (checkAdditional && AnyPathHasWildCardCharacters(path));
		}

		public static bool AnyPathHasWildCardCharacters(string path, int startIndex = 0)
		{
			for (int i = startIndex; i < path.Length; i++)
			{
				char c = path[i];
				if (c == '*' || c == '?')
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsDrive(string driveName)
		{
			// Accepts only "X", "X:" or "X:\" where X is an ASCII letter; UNC prefixes and
			// anything longer than three characters fail. For example, "d:" passes, and "C:/"
			// fails at its third character.
			if (driveName == null || driveName.Length == 0 || driveName.Length > 3 || driveName.StartsWith("\\\\", StringComparison.InvariantCulture))
			{
				return false;
			}
			if (driveName.Length >= 1)
			{
				char c = driveName[0];
				if (c < 'A' || c > 'Z')
				{
					if (c < 'a' || c > 'z')
					{
						return false;
					}
				}
				if (driveName.Length >= 2)
				{
					if (driveName[1] != ':')
					{
						return false;
					}
					if (driveName.Length >= 3 && driveName[2] != '\\')
					{
						return false;
					}
				}
			}
			return true;
		}

		public static bool IsValidPath(string path)
		{
			bool result = true;
			try
			{
				// The result is thrown away; validity depends only on whether GetFullPath throws.
				path = System.IO.Path.GetFullPath(path);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		public static string NormalizePath(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				// A drive goes through DriveInfo, so "C:" becomes "C:\" and keeps its root
				// backslash. Any other path is made absolute and loses its trailing backslashes,
				// so "C:\Photos\" becomes "C:\Photos".
				if (!IsDrive(path))
				{
					path = System.IO.Path.GetFullPath(path);
					return path.TrimEnd('\\');
				}
				return new DriveInfo(path).Name;
			}
			// Null and empty strings are returned unchanged.
			return path;
		}

		static PathHelper()
		{
			InvalidPathChars = System.IO.Path.GetInvalidPathChars();
			InvalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
		}
	}
}
