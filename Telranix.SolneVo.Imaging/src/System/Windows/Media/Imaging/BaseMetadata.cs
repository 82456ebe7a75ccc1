/*
 * Wraps a BitmapMetadata, forwarding single-path reads, writes and removals to it, and adds forms
 * that take several query paths plus typed getters. The multi-path forms treat the paths as
 * alternatives: a read stops at the first path holding a non-null value, while a write or removal
 * touches every path. Typed getters return null unless the stored value's runtime type is exactly
 * the requested one, so a boxed int is not returned as a double. Dates are carried as Win32
 * FILETIME values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
	public class BaseMetadata
	{
		protected BitmapMetadata _metadata;

		public BaseMetadata(BitmapMetadata metadata)
		{
			_metadata = metadata;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool ContainsQuery(string query)
		{
			return _metadata.ContainsQuery(query);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public object GetQuery(string query)
		{
			return _metadata.GetQuery(query);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RemoveQuery(string query)
		{
			_metadata.RemoveQuery(query);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetQuery(string query, object value)
		{
			// A null value deletes the entry instead of being written, so callers clear a field by
			// passing null.
			if (value != null)
			{
				_metadata.SetQuery(query, value);
			}
			else
			{
				_metadata.RemoveQuery(query);
			}
		}

		public bool ContainsQuery(params string[] query)
		{
			for (int i = 0; i < query.Length; i++)
			{
				if (_metadata.ContainsQuery(query[i]))
				{
					return true;
				}
			}
			return false;
		}

		public object GetQuery(params string[] query)
		{
			for (int i = 0; i < query.Length; i++)
			{
				object value = _metadata.GetQuery(query[i]);
				if (value != null)
				{
					return value;
				}
			}
			return null;
		}

		public double? GetDouble(string query)
		{
			object value = GetQuery(query);
			if (value != null && value.GetType() == typeof(double))
			{
				return (double)value;
			}
			return null;
		}

		public void RemoveQuery(params string[] query)
		{
			for (int i = 0; i < query.Length; i++)
			{
				_metadata.RemoveQuery(query[i]);
			}
		}

		/// <summary>
		/// Unlike the params GetQuery, this writes the same value under every path, so each path
		/// ends holding that value; null removes all of them.
		/// </summary>
		public void SetQuery(string[] query, object value)
		{
			if (value == null)
			{
				for (int i = 0; i < query.Length; i++)
				{
					_metadata.RemoveQuery(query[i]);
				}
				return;
			}
			for (int j = 0; j < query.Length; j++)
			{
				_metadata.SetQuery(query[j], value);
			}
		}

		public DateTime GetDate(string query)
		{
			if (_metadata.GetQuery(query) is FILETIME fileTime)
			{
				// The low half is widened through uint so its sign bit is not extended: a low word
				// of -1 adds 4294967295, not -1.
				return DateTime.FromFileTime(((long)fileTime.dwHighDateTime << 32) + (uint)fileTime.dwLowDateTime);
			}
			return DateTime.MinValue;
		}

		public void SetDate(string query, DateTime value)
		{
			FILETIME fileTimeValue = default(FILETIME);
			long fileTime = value.ToFileTime();
			fileTimeValue.dwLowDateTime = (int)fileTime;
			// The int cast on the low word keeps its low 32 bits; the high word is shifted down
			// and masked before its own int cast.
			fileTimeValue.dwHighDateTime = (int)((fileTime >> 32) & 0xFFFFFFFFu);
			_metadata.SetQuery(query, fileTimeValue);
		}

		public double[] GetDoubleArray(string query)
		{
			object value = GetQuery(query);
			if (value != null && value.GetType() == typeof(double[]))
			{
				return (double[])value;
			}
			return null;
		}

		public uint? GetUInt32(string query)
		{
			object value = GetQuery(query);
			if (value != null && value.GetType() == typeof(uint))
			{
				return (uint)value;
			}
			return null;
		}

		public uint[] GetUInt32Array(string query)
		{
			object value = GetQuery(query);
			if (value != null && value.GetType() == typeof(uint[]))
			{
				return (uint[])value;
			}
			return null;
		}

		public byte[] GetByteArray(string query)
		{
			object value = GetQuery(query);
			if (value != null && value.GetType() == typeof(byte[]))
			{
				return (byte[])value;
			}
			return null;
		}
	}
}
