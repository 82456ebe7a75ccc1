using System;
using System.Collections.Generic;
using System.IO;

namespace Telranix.SolneVo.Core.DataModel
{
	/// <summary>
	/// Sources live in one static map shared by the whole process, keyed by name with ordinal,
	/// case-sensitive comparison.
	/// </summary>
	public class FileManager
	{
		private static readonly Dictionary<string, IDataSource> _dataSources = new Dictionary<string, IDataSource>();

		/// <summary>
		/// Opens a file and return it
		/// </summary>
		/// <param name="path">Path to the file</param>
		/// <returns>Opened stream or null if the file or the data source is invalid</returns>
		public static Stream Open(string path)
		{
			IDataEntry item = GetItem(path);
			if (item != null)
				return item.Open();
			return null;
		}

		/// <summary>
		/// Returns false only when the path has no colon; an empty name or empty remainder still
		/// counts as valid.
		/// </summary>
		private static bool GetFolder(string path, out string folder, out string fpath)
		{
			int index = path.IndexOf(':');
			if (index == -1)
			{
				folder = null;
				fpath = null;
				return false;
			}
			// The source name is everything before the first colon and the rest is passed on
			// unchanged, so "app:a:b" gives folder "app" and path "a:b".
			folder = path.Substring(0, index);
			fpath = path.Substring(index + 1, path.Length - (index + 1));
			return true;
		}

		/// <summary>
		/// Retreives a file entry
		/// </summary>
		/// <param name="path">Path to the entry</param>
		/// <returns>Valid entry or null</returns>
		public static IDataEntry GetItem(string path)
		{
			IDataSource value;
			string folder;
			string fpath;
			// A path without a colon is a caller error and throws, while an unknown source name
			// yields null.
			if (!GetFolder(path, out folder, out fpath))
				throw new InvalidOperationException("Invalid path format");
			if (_dataSources.TryGetValue(folder, out value))
			{
				return value.GetItem(fpath);
			}

			return null;
		}

		/// <summary>
		/// Assigns or unassign a data source
		/// </summary>
		/// <param name="name">Name of the data source</param>
		/// <param name="source">New data source or null to unassign the current one</param>
		public static void Assign(string name, IDataSource source)
		{
			// Passing null removes the name; removing a name that is not assigned does nothing.
			if (source == null)
			{
				_dataSources.Remove(name);
				return;
			}

			if (_dataSources.ContainsKey(name))
				_dataSources[name] = source;
			else
				_dataSources.Add(name, source);
		}
	}
}
