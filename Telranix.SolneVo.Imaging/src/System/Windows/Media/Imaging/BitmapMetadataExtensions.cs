/*
 * Extension methods give fault-tolerant access to WPF BitmapMetadata: reads catch
 * NotSupportedException (or any exception in TryGetFormat and IsPng) and report failure instead of
 * throwing. Several overloads try a list of query paths in order and stop at the first that yields
 * a value, delegating each attempt to the single-path TryGetQuery forms; the generic form converts
 * the stored object to T. The System.Photo.Orientation value is translated into either a GDI+
 * RotateFlipType or a WPF Transform. Extract walks the metadata tree into a dictionary keyed by
 * full query path, and the SetQueryIf helpers skip writes for absent values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace System.Windows.Media.Imaging
{
	public static class BitmapMetadataExtensions
	{
		public static string TryGetFormat(this BitmapMetadata metadata)
		{
			try
			{
				return metadata.Format;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// ContainsQuery is checked first, so a missing path gives false; a present path whose
		/// value is null still returns true with a null result.
		/// </summary>
		public static bool TryGetQuery(this BitmapMetadata metadata, string query, out object result)
		{
			try
			{
				if (metadata.ContainsQuery(query))
				{
					result = metadata.GetQuery(query);
					return true;
				}
			}
			catch (NotSupportedException)
			{
			}
			result = null;
			return false;
		}

		/// <summary>
		/// Each path goes to the single-path object overload, and the first path present wins even
		/// if its value is null.
		/// </summary>
		public static bool TryGetQuery(this BitmapMetadata metadata, string[] queries, out object propertyValue)
		{
			foreach (string query in queries)
			{
				if (metadata.TryGetQuery(query, out propertyValue))
				{
					return true;
				}
			}
			propertyValue = null;
			return false;
		}

		/// <summary>
		/// In this generic counterpart a path counts only when the generic single-path overload
		/// reports success, so present but null values are passed over.
		/// </summary>
		public static bool TryGetQuery<T>(this BitmapMetadata metadata, string[] queries, out T propertyValue)
		{
			foreach (string query in queries)
			{
				if (metadata.TryGetQuery<T>(query, out propertyValue))
				{
					return true;
				}
			}
			propertyValue = default(T);
			return false;
		}

		public static bool TryGetQuery(this BitmapMetadata metadata, string query1, string query2, out object propertyValue)
		{
			return metadata.TryGetQuery(new string[2] { query1, query2 }, out propertyValue);
		}

		public static bool TryGetQuery(this BitmapMetadata metadata, string query1, string query2, string query3, out object propertyValue)
		{
			return metadata.TryGetQuery(new string[3] { query1, query2, query3 }, out propertyValue);
		}

		public static bool TryGetQuery(this BitmapMetadata metadata, string query1, string query2, string query3, string query4, out object propertyValue)
		{
			return metadata.TryGetQuery(new string[4] { query1, query2, query3, query4 }, out propertyValue);
		}

		public static bool TryGetQuery<T>(this BitmapMetadata metadata, string query1, string query2, out T propertyValue)
		{
			return metadata.TryGetQuery(new string[2] { query1, query2 }, out propertyValue);
		}

		public static bool TryGetQuery<T>(this BitmapMetadata metadata, string query1, string query2, string query3, out T propertyValue)
		{
			return metadata.TryGetQuery(new string[3] { query1, query2, query3 }, out propertyValue);
		}

		public static bool TryGetQuery<T>(this BitmapMetadata metadata, string query1, string query2, string query3, string query4, out T propertyValue)
		{
			return metadata.TryGetQuery(new string[4] { query1, query2, query3, query4 }, out propertyValue);
		}

		public static bool TryGetXmpProperty(this BitmapMetadata metadata, string xmpNs, string propertyName, out object propertyValue)
		{
			return metadata.TryGetQuery("/xmp/" + xmpNs + ":" + propertyName, out propertyValue);
		}

		public static bool TryGetXmpProperty<T>(this BitmapMetadata metadata, string xmpNs, string propertyName, out T propertyValue)
		{
			return metadata.TryGetQuery("/xmp/" + xmpNs + ":" + propertyName, out propertyValue);
		}

		public static bool TryGetExifOrientation(this BitmapMetadata metadata, out ExifOrientation orientation)
		{
			// This resolves to the generic overload, so the stored number is turned into
			// ExifOrientation through Enum.ToObject.
			if (metadata.TryGetQuery("System.Photo.Orientation", out orientation))
			{
				return true;
			}
			// Normal is written on failure so callers always receive a defined value.
			orientation = ExifOrientation.Normal;
			return false;
		}

		public static bool TryGetRotateFlip(this BitmapMetadata metadata, out RotateFlipType transform)
		{
			transform = RotateFlipType.RotateNoneFlipNone;
			if (metadata.TryGetQuery("System.Photo.Orientation", out PhotoOrientation orientation))
			{
				switch (orientation)
				{
				case PhotoOrientation.PHOTO_ORIENTATION_FLIPHORIZONTAL:
					transform = RotateFlipType.RotateNoneFlipX;
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE180:
					transform = RotateFlipType.Rotate180FlipNone;
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_FLIPVERTICAL:
					transform = RotateFlipType.Rotate180FlipX;
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_TRANSPOSE:
					transform = RotateFlipType.Rotate90FlipX;
					break;
				// ROTATE90 maps to Rotate270FlipNone and ROTATE270 to Rotate90FlipNone;
				// TryGetPhotoTransform pairs them the same way with -90 and 90 degrees.
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE90:
					transform = RotateFlipType.Rotate270FlipNone;
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_TRANSVERSE:
					transform = RotateFlipType.Rotate270FlipX;
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE270:
					transform = RotateFlipType.Rotate90FlipNone;
					break;
				}
			}
			// Returns true only for a non-identity result, so a found but normal or unlisted
			// orientation also returns false.
			return transform != RotateFlipType.RotateNoneFlipNone;
		}

		public static bool TryGetPhotoTransform(this BitmapMetadata metadata, out Transform transform)
		{
			transform = null;
			if (metadata.TryGetQuery("System.Photo.Orientation", out PhotoOrientation orientation))
			{
				switch (orientation)
				{
				case PhotoOrientation.PHOTO_ORIENTATION_FLIPHORIZONTAL:
					transform = new ScaleTransform(-1.0, 1.0);
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE180:
					transform = new RotateTransform(180.0);
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_FLIPVERTICAL:
					transform = new ScaleTransform(1.0, -1.0);
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_TRANSPOSE:
				{
					// TransformGroup applies its children in order: the vertical flip runs before
					// the 90-degree rotation, and swapping them gives a different result.
					TransformGroup transformGroup = new TransformGroup();
					transformGroup.Children.Add(new ScaleTransform(1.0, -1.0));
					transformGroup.Children.Add(new RotateTransform(90.0));
					transform = transformGroup;
					break;
				}
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE270:
					transform = new RotateTransform(90.0);
					break;
				case PhotoOrientation.PHOTO_ORIENTATION_TRANSVERSE:
				{
					TransformGroup transformGroup = new TransformGroup();
					transformGroup.Children.Add(new ScaleTransform(-1.0, 1.0));
					transformGroup.Children.Add(new RotateTransform(90.0));
					transform = transformGroup;
					break;
				}
				case PhotoOrientation.PHOTO_ORIENTATION_ROTATE90:
					transform = new RotateTransform(-90.0);
					break;
				}
			}
			// Null means no orientation was read, or the value matched none of the listed cases,
			// such as the normal value.
			return transform != null;
		}

		public static bool TryGetQuery<T>(this BitmapMetadata metadata, string query, out T result)
		{
			try
			{
				if (metadata.ContainsQuery(query))
				{
					object storedValue = metadata.GetQuery(query);
					if (storedValue != null)
					{
						// Enums are built with Enum.ToObject, so a stored integer of any integral
						// type becomes T.
						if (typeof(T).IsEnum)
						{
							object enumValue = Enum.ToObject(typeof(T), storedValue);
							if (enumValue != null)
							{
								result = (T)enumValue;
								return true;
							}
						}
						else
						{
							if (typeof(T) == typeof(Matrix))
							{
								result = (T)storedValue;
								return true;
							}
							if (typeof(T) == typeof(string))
							{
								string text = (string)storedValue;
								// Blank or whitespace text becomes null, yet the call still
								// returns true.
								text = (string.IsNullOrWhiteSpace(text) ? null : text);
								result = (T)(object)text;
								return true;
							}
							// Other types go through Convert.ChangeType; its InvalidCastException,
							// FormatException or OverflowException are not caught here and reach
							// the caller.
							result = (T)Convert.ChangeType(storedValue, typeof(T));
							return true;
						}
					}
				}
			}
			catch (NotSupportedException)
			{
			}
			result = default(T);
			return false;
		}

		/// <summary>
		/// Unlike TryGetQuery, this skips ContainsQuery and returns defaultValue only when reading
		/// throws NotSupportedException; a missing path gives whatever GetQuery returns.
		/// </summary>
		public static object SafeGetQuery(this BitmapMetadata metadata, string query, object defaultValue = null)
		{
			try
			{
				return metadata.GetQuery(query);
			}
			catch (NotSupportedException)
			{
				return defaultValue;
			}
		}

		public static bool IsPng(this BitmapMetadata metadata)
		{
			try
			{
				// Any exception from reading Format yields false; the narrower catches below
				// return the same result.
				return metadata.Format == "png";
			}
			catch (NotSupportedException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static T SafeGetQuery<T>(this BitmapMetadata metadata, string query, T defaultValue = null) where T : class
		{
			try
			{
				// The catch does not cover the cast: a value of another type raises
				// InvalidCastException.
				return (T)metadata.GetQuery(query);
			}
			catch (NotSupportedException)
			{
				return defaultValue;
			}
		}

		private static void CollectQueries(this BitmapMetadata metadata, string name, Dictionary<string, object> props, bool indent)
		{
			// Enumerating a BitmapMetadata yields its query strings relative to this block, so
			// prefixing name builds the full path.
			foreach (string query in metadata)
			{
				string path = name + query;
				// A failing read, or a duplicate key rejected by Dictionary.Add, drops that entry
				// and its children; enumeration continues with the next query.
				try
				{
					object value = metadata.GetQuery(query) ?? string.Empty;
					if (value is BitmapMetadata childMetadata)
					{
						// With indent, a child block gets its own nested dictionary. Without it,
						// the block object is stored and its entries are added flat under longer
						// paths, for example "/app1" followed by keys starting "/app1/".
						if (indent)
						{
							Dictionary<string, object> children = new Dictionary<string, object>();
							props.Add(path, children);
							childMetadata.CollectQueries(path, children, indent);
						}
						else
						{
							props.Add(path, value);
							childMetadata.CollectQueries(path, props, indent);
						}
					}
					else
					{
						props.Add(path, value);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Starts with an empty prefix, so keys are the full paths from this metadata's root.
		/// </summary>
		public static Dictionary<string, object> Extract(this BitmapMetadata metadata, bool indent = false)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			metadata.CollectQueries(string.Empty, dictionary, indent);
			return dictionary;
		}

		/// <summary>
		/// A null value leaves any existing entry in place rather than removing it, unlike
		/// BaseMetadata.SetQuery.
		/// </summary>
		public static void SetQueryIfNotNull(this BitmapMetadata metadata, string query, object value)
		{
			if (value != null)
			{
				metadata.SetQuery(query, value);
			}
		}

		public static void SetQueryIfNotNullOrEmpty(this BitmapMetadata metadata, string query, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				metadata.SetQuery(query, value);
			}
		}

		public static void SetQueryIfNotNullOrWhiteSpace(this BitmapMetadata metadata, string query, string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				metadata.SetQuery(query, value);
			}
		}
	}
}
