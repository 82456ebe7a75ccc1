using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
	public class HistogramData
	{
		public int[] L;

		public int[] R;

		public int[] G;

		public int[] B;

		public int MaxHeight;

		public int Peak;

		/// <summary>
		/// Each of the four channel arrays gets bins entries, so the default 256 gives indices 0 to
		/// 255; MaxHeight and Peak stay 0 until a caller sets them.
		/// </summary>
		public HistogramData(int bins = 256)
		{
			L = new int[bins];
			R = new int[bins];
			G = new int[bins];
			B = new int[bins];
		}
	}
	public static class ImagingHelper
	{
	}
}
namespace Telranix.SolneVo.Imaging
{
	public class ExifItem
	{
		private string m_Name;

		private string m_Description;

		private object m_Value;

		public string Name
		{
			get
			{
				return this.m_Name;
			}
			private set
			{
				this.m_Name = value;
			}
		}

		public string Description
		{
			get
			{
				return this.m_Description;
			}
			private set
			{
				this.m_Description = value;
			}
		}

		public object Value
		{
			get
			{
				return this.m_Value;
			}
			set
			{
				this.m_Value = value;
			}
		}

		public ExifItem(string name, string description)
		{
			this.Name = name;
			this.Description = description;
		}

		public override string ToString()
		{
			return $"[{this.Name}, {this.Value}]";
		}
	}
}
namespace Telranix.SolneVo.Imaging
{
	public class IPTC
	{
		public class RawMetadata
		{
			private string m_Key;

			private object m_Value;

			public string Key
			{
				get
				{
					return this.m_Key;
				}
				set
				{
					this.m_Key = value;
				}
			}

			public object Value
			{
				get
				{
					return this.m_Value;
				}
				set
				{
					this.m_Value = value;
				}
			}
		}

		public class Policy
		{
			private readonly List<string> m_ReadPaths;

			private readonly List<string> m_WritePaths;

			private readonly List<string> m_RemovePaths;

			private string m_Name;

			public string Name
			{
				get
				{
					return this.m_Name;
				}
				private set
				{
					this.m_Name = value;
				}
			}

			/// <summary>
			/// Each access wraps the private list in a new read-only view, so callers cannot change
			/// the policy's paths through it.
			/// </summary>
			public ReadOnlyCollection<string> ReadPaths => new ReadOnlyCollection<string>(this.m_ReadPaths);

			public ReadOnlyCollection<string> WritePaths => new ReadOnlyCollection<string>(this.m_WritePaths);

			public ReadOnlyCollection<string> RemovePaths => new ReadOnlyCollection<string>(this.m_RemovePaths);

			public Policy(string name, IEnumerable<string> readPaths, IEnumerable<string> writePaths, IEnumerable<string> removePaths)
			{
				this.Name = name;
				// Copying each sequence into a new list means later changes to the caller's
				// collections do not alter the policy.
				this.m_ReadPaths = new List<string>(readPaths);
				this.m_WritePaths = new List<string>(writePaths);
				this.m_RemovePaths = new List<string>(removePaths);
			}
		}

		private BitmapMetadata m_metadata;

		public Dictionary<string, Policy> _policies;

		private readonly List<ExifItem> m_metadataInfos;

		private readonly Dictionary<string, object> m_queryCache;

		public IPTC(BitmapMetadata metadata)
		{
			_policies = new Dictionary<string, Policy>();
			m_metadataInfos = new List<ExifItem>();
			m_queryCache = new Dictionary<string, object>();
			m_metadata = metadata;
		}

		public IPTC(string containerFormat)
		{
			_policies = new Dictionary<string, Policy>();
			m_metadataInfos = new List<ExifItem>();
			m_queryCache = new Dictionary<string, object>();
			m_metadata = new BitmapMetadata(containerFormat);
			AddPolicy("System.Copyright", new string[4]
			{
				"/app1/ifd/{ushort=33432}",
				"/app13/irb/8bimiptc/iptc/copyright notice",
				"/xmp/<xmpalt>dc:rights",
				"/xmp/dc:rights"
			}, new string[4]
			{
				"/xmp/dc:rights",
				"/xmp/<xmpalt>dc:rights",
				"/app13/irb/8bimiptc/iptc/copyright notice",
				"/app1/ifd/{ushort=33432}"
			}, new string[3]
			{
				"/xmp/dc:rights",
				"/app13/irb/8bimiptc/iptc/copyright notice",
				"/app1/ifd/{ushort=33432}"
			});
		}

		private void AddPolicy(string name, IEnumerable<string> readPaths, IEnumerable<string> writePaths, IEnumerable<string> removePaths)
		{
			// Dictionary.Add throws ArgumentException if a policy with the same name is already
			// registered.
			_policies.Add(name, new Policy(name, readPaths, writePaths, removePaths));
		}

		public object GetQuery(string query, object defaultValue)
		{
			// A cached entry wins over the given default: GetQuery("q", "a") on a null result
			// caches "a", so a later GetQuery("q", "b") returns "a".
			if (m_queryCache.ContainsKey(query))
			{
				return m_queryCache[query];
			}
			try
			{
				object value = m_metadata.GetQuery(query) ?? defaultValue;
				m_queryCache.Add(query, value);
				return value;
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		public object GetQuery(string query)
		{
			return GetQuery(query, string.Empty);
		}

		public string Author
		{
			get
			{
				// The cast throws InvalidCastException if the cached value for this path is not a
				// string.
				return (string)GetQuery("/app13/irb/8bimiptc/iptc/by-line", string.Empty);
			}
		}

		public string Copyright
		{
			get
			{
				return (string)GetQuery("/app13/irb/8bimiptc/iptc/copyright notice", string.Empty);
			}
		}
	}
	public static class BitmapMetadataExtensions
	{
	}
	public class IppImageMemoryPressure
	{
		private long m_memoryPressure;

		/// <summary>
		/// Starts at zero, so the count only returns to zero after as many Release calls as AddRef
		/// calls.
		/// </summary>
		private int m_refCount;

		[SecurityCritical]
		public IppImageMemoryPressure(long gcPressure)
		{
			m_memoryPressure = gcPressure;
			m_refCount = 0;
			// The pressure is registered at construction, before any AddRef, and lasts until the
			// count returns to zero.
			GC.AddMemoryPressure(m_memoryPressure);
		}

		public void AddRef()
		{
			Interlocked.Increment(ref m_refCount);
		}

		[SecurityCritical]
		public void Release()
		{
			// Only the Release that brings the count to exactly zero withdraws the pressure; one
			// AddRef followed by one Release does so, and the field is then set to zero.
			if (Interlocked.Decrement(ref m_refCount) == 0)
			{
				GC.RemoveMemoryPressure(m_memoryPressure);
				m_memoryPressure = 0L;
			}
		}
	}
}
