/*
 * Represents a folder in the lister. It reuses ListerEntry's path handling, exposes its parent and
 * separate collections of subdirectories and files, and always reports itself as a directory. A
 * static field holds one shared directory, and every instance returns it from MyComputerDirectory.
 */
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.Definitions;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace OneFix.ViewModels
{
	public class ListerDirectory : ListerEntry, IListerDirectory
	{
		public ListerDirectory(string path)
			: base(path)
		{
		}

		public ListerDirectory(Environment.SpecialFolder folder)
			: base(folder)
		{
		}

		public ListerDirectory MyComputerDirectory
		{
			get
			{
				return s_MyComputerDirectory;
			}
		}

		public IListerDirectory Parent
		{
			get { return m_Parent; }
		}

		public void Refresh()
		{
		}

		public ListerDirectoryCollection Directories
		{
			get { return m_Directories; }
		}

		public ListerEntryCollection Files
		{
			get { return m_Files; }
		}

		/// <summary>
		/// Overrides the base attribute test, so a folder counts as a directory even when its
		/// attribute mask lacks the Directory bit.
		/// </summary>
		public override bool IsDirectory => true;

		public override string ToString()
		{
			return null;
		}

		public object Thumbnail
		{
			get { return null; }
		}

		private IListerDirectory m_Parent = null;
		private ListerDirectoryCollection m_Directories;
		private ListerEntryCollection m_Files;
		private ListerEntryCollection m_allEntries;
		/// <summary>
		/// These statics are distinct from the private fields of the same names in ListerEntry, and
		/// all directories share them.
		/// </summary>
		private static CancellationTokenSource s_cancellationTokenSource = new CancellationTokenSource();
		private static readonly object s_cancellationTokenSourceLock = new object();
		private static TaskScheduler s_taskScheduler = new OrderedTaskScheduler();
		/// <summary>
		/// Matches, ignoring case, a path whose last backslash is followed by any one character and
		/// then Network Trash Folder, e.g. D:\Share\.Network Trash Folder.
		/// </summary>
		private Regex m_excludedDirectoryRegex = new Regex(@"^..*\\.Network Trash Folder$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		public static ListerDirectory s_MyComputerDirectory;
	}
}
