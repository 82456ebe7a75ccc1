/*
 * Models one file-system entry for data binding. Settable properties store a field and then raise
 * PropertyChanged with their own name, and the directory, hidden and system flags are read from
 * the FileAttributes bitmask. LoadThumbnailAsync loads a thumbnail in the background on a
 * scheduler shared by all entries. A finished load sets the thumbnail field and notifies bindings.
 * A static constructor maps known folder paths to their SpecialFolder values for derived classes.
 */
using SolneVo.Core;
using Telranix.SolneVo.Controls.Threading;
using Telranix.SolneVo.Core.Definitions;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OneFix.ViewModels
{
	public class ListerEntry : NotificationObject, IListerEntry
	{
		/// <summary>
		/// Runs once before the type is first used. A duplicate key among the Paths values would
		/// make the initializer throw and leave the type unusable.
		/// </summary>
		static ListerEntry()
		{
			s_specialFolders = new Dictionary<string, Environment.SpecialFolder>
			{
				{ Paths.ApplicationData,			Environment.SpecialFolder.ApplicationData },
				{ Paths.CommonApplicationData,		Environment.SpecialFolder.CommonApplicationData },
				{ Paths.LocalApplicationData,		Environment.SpecialFolder.LocalApplicationData },
				{ Paths.Desktop,					Environment.SpecialFolder.Desktop },
				{ Paths.MyDocuments,				Environment.SpecialFolder.Personal },
				{ Paths.MyPictures,					Environment.SpecialFolder.MyPictures },
				{ Paths.System,						Environment.SpecialFolder.System },
				{ Paths.SystemX86,					Environment.SpecialFolder.SystemX86 },
				{ Paths.ProgramFiles,				Environment.SpecialFolder.ProgramFiles },
				{ Paths.ProgramFilesX86,			Environment.SpecialFolder.ProgramFilesX86 }
			};
		}

		public ListerEntry(string path)
		{
		}

		public ListerEntry(Environment.SpecialFolder folder)
		{
		}

		#region IListerEntry implementation

		public string FullName
		{
			get { return m_fullName; }
		}

		public string Name
		{
			get { return m_name; }
		}

		public string DisplayName
		{
			get { return m_displayName; }
		}

		public virtual bool IsDirectory
		{
			// Bit test on the attribute mask: Directory|Hidden gives true, ReadOnly alone gives
			// false.
			get { return (m_attributes & FileAttributes.Directory) != 0; }
		}

		public FileAttributes Attributes
		{
			get { return m_attributes; }
		}

		public bool IsHidden
		{
			get { return (m_attributes & FileAttributes.Hidden) != 0; }
		}

		public bool IsSystem
		{
			get { return (m_attributes & FileAttributes.System) != 0; }
		}

		public string Description
		{
			get { return m_description; }
			private set
			{
				m_description = value;
				RaisePropertyChanged("Description");
			}
		}

		public uint Flags
		{
			get { return m_flags; }
			// Raises the notification on every set, even when the value is unchanged.
			set
			{
				m_flags = value;
				RaisePropertyChanged("Flags");
			}
		}

		public object Icon
		{
			get { return m_icon; }
			set
			{
				m_icon = value;
				RaisePropertyChanged("Icon");
			}
		}

		public async void LoadThumbnailAsync(
			CancellationToken cancellationToken
			)
		{
			// Cancels the shared source and swaps in a new one under the lock, so two calls cannot
			// interleave the cancel and the swap. The load below listens to the caller's token,
			// not this one.
			lock (ListerEntry.s_cancellationTokenSourceLock)
			{
				ListerEntry.s_cancellationTokenSource.Cancel();
				ListerEntry.s_cancellationTokenSource = new CancellationTokenSource();
			}

			// The test retry-- > 0 passes for 3, 2 and 1, so there are at most three attempts;
			// other exceptions are swallowed and retried.
			int retry = 3;
			while (retry-- > 0)
			{
				try
				{
					// A directory passes its own path as the folder, and a file passes its parent:
					// C:\Pics\a.jpg gives Load(C:\Pics, a.jpg). A token cancelled before the task
					// starts makes the await throw OperationCanceledException.
					ThumbnailBitmap thumbnail = await Task.Factory.StartNew(()=> ThumbnailBitmap.Load(IsDirectory ? FullName : Path.GetDirectoryName(FullName), Name), 
						cancellationToken,
						TaskCreationOptions.None,
						s_taskScheduler);

					// A null result still counts as success: the loop ends and Thumbnail keeps its
					// previous value.
					if (thumbnail != null)
					{
						m_thumbnail = thumbnail.BitmapSource;
						RaisePropertyChanged("Thumbnail");
					}

					break;
				}
				catch (OperationCanceledException)
				{
					// cancel request
					break;
				}
				catch (Exception)
				{
					// ignore
				}
			}
		}

		public object Thumbnail
		{
			get { return m_thumbnail; }
		}

		public object Tag
		{
			get { return m_tag; }
			set
			{
				m_tag = value;
				RaisePropertyChanged("Tag");
			}
		}

		public DateTime DateTaken { get; set; }

		#endregion

		#region Fields

		private string m_fullName = null;
		private string m_name;
		private string m_displayName;
		private FileAttributes m_attributes;
		private ImageSource m_thumbnail;
		private static CancellationTokenSource s_cancellationTokenSource = new CancellationTokenSource();
		private static readonly object s_cancellationTokenSourceLock = new object();
		private static TaskScheduler s_taskScheduler = new OrderedTaskScheduler();
		protected static Dictionary<string, Environment.SpecialFolder> s_specialFolders;
		private bool m_isSpecialFolder = false;
		private string m_description;
		private uint m_flags;
		private object m_icon;
		private static BitmapSource s_thumbnailPlaceholder;
		private object m_tag;

		public bool IsSpecialFolder
		{
			get { return m_isSpecialFolder; }
			set { m_isSpecialFolder = value; }
		}

		#endregion
	}
}
