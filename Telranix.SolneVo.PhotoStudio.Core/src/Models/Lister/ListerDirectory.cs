using Telranix.SolneVo.Core.Definitions;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Core.Models.Lister
{
	/// <summary>
	/// Represents a directory
	/// </summary>
	public class ListerDirectory : ListerEntry, IListerDirectory
	{
		/// <summary>
		/// Null for children built by the path constructor without a parent and for roots whose
		/// directory has no parent and no drive-letter path.
		/// </summary>
		private IListerDirectory m_Parent;
		/// <summary>
		/// Null means not yet listed; the Directories getter fills it on first read, and Refresh
		/// resets it to null except on roots without a path.
		/// </summary>
		private ListerDirectoryCollection m_Directories;
		private ListerEntryCollection m_Files;
		private readonly static object m_Lock = new object();

		private Regex Filter;
		/// <summary>
		/// Shared by all instances and created lazily without taking m_Lock, so two threads reading
		/// MyComputerDirectory at once may each build one.
		/// </summary>
		public static ListerDirectory s_MyComputerDirectory;
		public ListerDirectory MyComputerDirectory
        {
            get
            {
                if (s_MyComputerDirectory == null)
                {
					// Uses the filter of whichever instance first asks, so later drive roots
					// inherit that filter rather than their own.
					s_MyComputerDirectory = new ListerDirectory(Environment.SpecialFolder.MyComputer, Filter);
                }
				return s_MyComputerDirectory;
            }
        }

        /// <summary>
        /// Builds the virtual root: the base gets a null path, so FullName stays null and the
        /// display name is empty.
        /// </summary>
        public ListerDirectory(Regex filter)
            : base((string)null)
        {
            Filter = filter;
            // empty path allows to construct a virtual root directory
            m_Directories = new ListerDirectoryCollection
            {
                new ListerDirectory(Environment.SpecialFolder.Desktop, filter),
                new ListerDirectory(Environment.SpecialFolder.UserProfile, filter),
                new ListerDirectory(Environment.SpecialFolder.MyPictures, filter)
            };
            // Drives that are not ready are skipped, since reading VolumeLabel on them would
            // throw.
            foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                if (drive.IsReady)
				{
					// drive.Name ends in a separator, so "C:\" becomes "C:" and the label shows as
					// "System (C:)".
					m_Directories.Add(new ListerDirectory($@"{drive.Name}", filter) { DisplayName = $"{drive.VolumeLabel} ({drive.Name.Substring(0, drive.Name.Length - 1)})" });
				}
			}
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ListerDirectory"/> class
		/// </summary>
		/// <param name="folder">a folder</param>
		public ListerDirectory(Environment.SpecialFolder folder, Regex filter)
			: base(folder)
		{
			Filter = filter;
			// Only MyComputer gets pre-filled children; other special folders list their
			// subfolders lazily through Directories.
			if (folder == Environment.SpecialFolder.MyComputer)
            {
				m_Directories = new ListerDirectoryCollection()
				{
					 new ListerDirectory(Environment.SpecialFolder.Desktop, Filter),
					 new ListerDirectory(Environment.SpecialFolder.MyDocuments, Filter),
					 new ListerDirectory(Environment.SpecialFolder.MyPictures, Filter),
					 new ListerDirectory(Environment.SpecialFolder.MyMusic, Filter),
					 new ListerDirectory(Environment.SpecialFolder.MyVideos, Filter),
				};
				foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
				{
                    if (drive.IsReady)
					{
						// Passing this as parent stops the path constructor from building a parent
						// chain up from the drive root.
						m_Directories.Add(new ListerDirectory($@"{drive.Name}", Filter, this));
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListerDirectory"/> class
		/// </summary>
		/// <param name="path">the path of the directory</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Parent is in member")]
		public ListerDirectory(string path, Regex filter, ListerDirectory parent = null) : base(path)
		{
			Filter = filter;
			var dir = new DirectoryInfo(FullName);
			// Without an explicit parent, each level builds its own parent eagerly, so
			// constructing a deep path creates one ListerDirectory per ancestor.
			m_Parent = parent ?? (dir.Parent != null ? new ListerDirectory(dir.Parent.FullName, Filter) : null);
			// A drive root such as "C:\" has no DirectoryInfo parent, so it hangs under My
			// Computer instead.
			if (m_Parent == null && path.Length >= 3 && path[1] == ':' && path[2] == '\\')
            {
				m_Parent = MyComputerDirectory;
            }
		}

		/// <summary>
		/// Gets parent directory
		/// </summary>
		public IListerDirectory Parent
		{
			get { return m_Parent; }
		}

		public void Refresh()
		{
			// Dropping the caches makes the next read of Files or Directories list the disk
			// again; the change notifications trigger that read from bindings. Roots without a
			// path keep their pre-filled child list.
			if (!string.IsNullOrEmpty(FullName))
				m_Directories = null;
			m_Files = null;
			RaisePropertyChanged(nameof(Files));
			RaisePropertyChanged(nameof(Directories));
		}

		/// <summary>
		/// Gets subdirectories
		/// </summary>
		public ListerDirectoryCollection Directories
		{
			[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
			get
			{
				if (m_Directories == null)
				{
					m_Directories = new ListerDirectoryCollection();
					// An empty FullName marks the virtual root, whose children are the ready
					// drives.
					if (string.IsNullOrEmpty(FullName))
					{
						// window base virtual directories
						try
						{
							foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
							{
                                if (drive.IsReady)
                                {
									m_Directories.Add(new ListerDirectory($@"{drive.Name}", Filter, this));
								}
							}
						}
						catch (UnauthorizedAccessException) { }
						catch (DirectoryNotFoundException) { }
					}
					else
					{
						// list physical directories
						var dir = new DirectoryInfo(FullName);
						try
						{
							foreach (DirectoryInfo subDir in dir.GetDirectories())
							{
								// Folders carrying the System attribute are left out of the tree.
								if ((subDir.Attributes & FileAttributes.System) == 0)
									m_Directories.Add(new ListerDirectory(subDir.FullName, Filter));
							}
						}
						catch (UnauthorizedAccessException) { }
						catch (DirectoryNotFoundException) { }
					}
				}
				return m_Directories;
			}
		}

		/// <summary>
		/// Gets directory files
		/// </summary>
		public ListerEntryCollection Files
		{
			[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
			get
			{
				if (m_Files == null)
				{
					m_Files = new ListerEntryCollection();
					if (!string.IsNullOrEmpty(FullName))
					{
						var dir = new DirectoryInfo(FullName);
						try
						{

							// Entries are only files whose name matches Filter; Filter is never
							// null-checked here, so it must be set before Files is read.
							foreach (FileInfo file in dir.GetFiles())
							{
								if (Filter.IsMatch(file.Name))
									m_Files.Add(new ListerPhoto(file.FullName));
							}

						}
						catch (UnauthorizedAccessException) { }
						catch (DirectoryNotFoundException) { }
					}
				}

				return m_Files;
			}
		}

		/// <summary>
		/// Gets thumbnail for the item
		/// </summary>
		public object Thumbnail
		{
			get
			{
				// Directories never show a picture thumbnail.
				return null;
			}
		}

		public override bool IsDirectory
		{
			get
			{
				return true;
			}
		}

		public override string ToString()
		{
			return FullName;
		}
	}
}
