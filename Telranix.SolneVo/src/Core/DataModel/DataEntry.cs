using System;
using System.IO;
using Telranix.SolneVo.Core.Mvvm;

namespace Telranix.SolneVo.Core.DataModel
{
	/// <summary>
	/// Generic data entry
	/// </summary>
	public class DataEntry : NotificationObject, IDataEntry
	{
		/// <summary>
		/// The values are bit masks, so they must stay powers of two for HasFlag and SetFlag to
		/// keep them apart.
		/// </summary>
		[Flags]
		internal enum EntryFlags : uint
		{
			IsUser = 1,
			IsLink = 4,
			IsDeleted = 8
		}

		private string _path;
		private EntryFlags _flags;

		private readonly string _uniqueId;
		private readonly string _name;

		internal bool HasFlag(EntryFlags flag)
		{
			// True if any bit of the given mask is set, not all of them.
			return (_flags & flag) != 0;
		}

		internal void SetFlag(EntryFlags flag, bool value)
		{
			if (value)
			{
				_flags |= flag;
				return;
			}
			// Clearing uses the complement, so only the bits in the given mask are dropped.
			_flags &= ~flag;
		}

		public Stream Open()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The name field is never assigned here, so Name stays null.
		/// </summary>
		public DataEntry(string uniqueId, string path)
		{
			_uniqueId = uniqueId;
			Path = path;
		}

		/// <summary>
		/// Get the unique ID
		/// </summary>
		public string UniqueId
		{
			get { return _uniqueId; }
		}

		/// <summary>
		/// Get the title of the entry
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Path to the entry
		/// </summary>
		public string Path
		{
			get { return _path; }

			set
			{
				// The setter raises no change notification.
				if (_path != value)
					_path = value;
			}
		}

		/// <summary>
		/// Indicates whether this content was created by the user
		/// </summary>
		public bool IsUser
		{
			get { return HasFlag(EntryFlags.IsUser); }
			set { SetFlag(EntryFlags.IsUser, value); }
		}

		/// <summary>
		/// Indicates whether this content is marked as deleted
		/// </summary>
		internal bool IsDeleted
		{
			get { return HasFlag(EntryFlags.IsDeleted); }
			set { SetFlag(EntryFlags.IsDeleted, value); }
		}

		/// <summary>
		/// Indicates whether this content is a link to an external file
		/// </summary>
		public bool IsLink
		{
			// Read-only here; nothing shown ever sets this flag.
			get { return HasFlag(EntryFlags.IsLink); }
		}
	}
}
