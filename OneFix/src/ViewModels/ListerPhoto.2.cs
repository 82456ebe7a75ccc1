/*
 * A file entry that adds a creation date and a byte length, both settable only inside the class,
 * alongside nullable cached copies of each.
 */
using System;

namespace OneFix.ViewModels
{
	public class ListerPhoto : ListerEntry
	{
		public ListerPhoto(string path)
			: base(path)
		{
		}

		public DateTimeOffset CreateDate
		{
			get { return m_createDate; }
			private set { m_createDate = value; }
		}

		public long Length
		{
			get { return m_length; }
			private set { m_length = value; }
		}

		private DateTimeOffset? m_cachedCreateDate;
		private long? m_cachedLength;
		private DateTimeOffset m_createDate;
		private long m_length;
	}
}
