using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;


namespace Telranix.SolneVo.Imaging.Xmp
{
	/// <summary>
	/// GPS data for EXIF and XMP
	/// </summary>
	public class GPS
	{
		byte[] GPSVersionIDField;

		/// <summary>
		/// GPS version ID
		/// </summary>
		[Exif(PropertyId = "{ushort=0}")]
		public byte[] GPSVersionID { get { return GPSVersionIDField; } set { GPSVersionIDField = value; } }

		string GPSLatitudeRefField;

		/// <summary>
		/// GPS latitude reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=1}")]
		public string GPSLatitudeRef { get { return GPSLatitudeRefField; } set { GPSLatitudeRefField = value; } }

		Rational[] GPSLatitudeField;

		/// <summary>
		/// GPS latitude 
		/// </summary>
		[Exif(PropertyId = "{ushort=2}")]
		public Rational[] GPSLatitude { get { return GPSLatitudeField; } set { GPSLatitudeField = value; } }


		string GPSLongitudeRefField;

		/// <summary>
		/// GPS longitude reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=3}")]
		public string GPSLongitudeRef { get { return GPSLongitudeRefField; } set { GPSLongitudeRefField = value; } }

		Rational[] GPSLongitudeField;

		/// <summary>
		/// GPS longitude 
		/// </summary>
		[Exif(PropertyId = "{ushort=4}")]
		public Rational[] GPSLongitude { get { return GPSLongitudeField; } set { GPSLongitudeField = value; } }


		byte? GPSAltitudeRefField;

		/// <summary>
		/// GPS altitude reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=5}")]
		public byte? GPSAltitudeRef { get { return GPSAltitudeRefField; } set { GPSAltitudeRefField = value; } }

		Rational? GPSAltitudeField;

		/// <summary>
		/// GPS altitude 
		/// </summary>
		[Exif(PropertyId = "{ushort=6}")]
		public Rational? GPSAltitude { get { return GPSAltitudeField; } set { GPSAltitudeField = value; } }

		Rational[] GPSTimeStampField;

		/// <summary>
		/// GPS time stamp 
		/// </summary>
		[Exif(PropertyId = "{ushort=7}")]
		public Rational[] GPSTimeStamp { get { return GPSTimeStampField; } set { GPSTimeStampField = value; } }

		string GPSSatellitesField;

		/// <summary>
		/// GPS satellites 
		/// </summary>
		[Exif(PropertyId = "{ushort=8}")]
		public string GPSSatellites { get { return GPSSatellitesField; } set { GPSSatellitesField = value; } }

		string GPSStatusField;

		/// <summary>
		/// GPS status 
		/// </summary>
		[Exif(PropertyId = "{ushort=9}")]
		public string GPSStatus { get { return GPSStatusField; } set { GPSStatusField = value; } }

		string GPSMeasureModeField;
		/// <summary>
		/// GPS measure mode
		/// </summary>
		[Exif(PropertyId = "{ushort=10}")]
		public string GPSMeasureMode { get { return GPSMeasureModeField; } set { GPSMeasureModeField = value; } }

		Rational? GPSDOPField;
		/// <summary>
		/// GPS degrees of precision
		/// </summary>
		[Exif(PropertyId = "{ushort=11}")]
		public Rational? GPSDOP { get { return GPSDOPField; } set { GPSDOPField = value; } }

		string GPSSpeedRefField;

		/// <summary>
		/// GPS speed reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=12}")]
		public string GPSSpeedRef { get { return GPSSpeedRefField; } set { GPSSpeedRefField = value; } }

		Rational? GPSSpeedField;

		/// <summary>
		/// GPS speed 
		/// </summary>
		[Exif(PropertyId = "{ushort=13}")]
		public Rational? GPSSpeed { get { return GPSSpeedField; } set { GPSSpeedField = value; } }

		string GPSTrackRefField;

		/// <summary>
		/// GPS track reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=14}")]
		public string GPSTrackRef { get { return GPSTrackRefField; } set { GPSTrackRefField = value; } }

		Rational? GPSTrackField;

		/// <summary>
		/// GPS track 
		/// </summary>
		[Exif(PropertyId = "{ushort=15}")]
		public Rational? GPSTrack { get { return GPSTrackField; } set { GPSTrackField = value; } }

		string GPSImgDirectionRefField;

		/// <summary>
		/// GPS image direction reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=16}")]
		public string GPSImgDirectionRef { get { return GPSImgDirectionRefField; } set { GPSImgDirectionRefField = value; } }

		Rational? GPSImgDirectionField;

		/// <summary>
		/// GPS image direction 
		/// </summary>
		[Exif(PropertyId = "{ushort=17}")]
		public Rational? GPSImgDirection { get { return GPSImgDirectionField; } set { GPSImgDirectionField = value; } }


		string GPSMapDatumField;
		/// <summary>
		/// GPS map datum
		/// </summary>
		[Exif(PropertyId = "{ushort=18}")]
		public string GPSMapDatum { get { return GPSMapDatumField; } set { GPSMapDatumField = value; } }

		string GPSDestLatitudeRefField;

		/// <summary>
		/// GPS destination latitude reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=19}")]
		public string GPSDestLatitudeRef { get { return GPSDestLatitudeRefField; } set { GPSDestLatitudeRefField = value; } }

		Rational[] GPSDestLatitudeField;

		/// <summary>
		/// GPS destination latitude 
		/// </summary>
		[Exif(PropertyId = "{ushort=20}")]
		public Rational[] GPSDestLatitude { get { return GPSDestLatitudeField; } set { GPSDestLatitudeField = value; } }


		string GPSDestLongitudeRefField;

		/// <summary>
		/// GPS destination longitude reference 
		/// </summary>
		[Exif(PropertyId = "{ushort=21}")]
		public string GPSDestLongitudeRef { get { return GPSDestLongitudeRefField; } set { GPSDestLongitudeRefField = value; } }

		Rational[] GPSDestLongitudeField;

		/// <summary>
		/// GPS destination longitude 
		/// </summary>
		[Exif(PropertyId = "{ushort=22}")]
		public Rational[] GPSDestLongitude { get { return GPSDestLongitudeField; } set { GPSDestLongitudeField = value; } }


		string GPSDestBearingRefField;
		/// <summary>
		/// GPS destination bearing reference
		/// </summary>
		[Exif(PropertyId = "{ushort=23}")]
		public string GPSDestBearingRef { get { return GPSDestBearingRefField; } set { GPSDestBearingRefField = value; } }

		Rational? GPSDestBearingField;
		/// <summary>
		/// GPS destination bearing
		/// </summary>
		[Exif(PropertyId = "{ushort=24}")]
		public Rational? GPSDestBearing { get { return GPSDestBearingField; } set { GPSDestBearingField = value; } }

		string GPSDestDistanceRefField;
		/// <summary>
		/// GPS destination distance reference
		/// </summary>
		[Exif(PropertyId = "{ushort=25}")]
		public string GPSDestDistanceRef { get { return GPSDestDistanceRefField; } set { GPSDestDistanceRefField = value; } }

		Rational? GPSDestDistanceField;
		/// <summary>
		/// GPS destination distance
		/// </summary>
		[Exif(PropertyId = "{ushort=26}")]
		public Rational? GPSDestDistance { get { return GPSDestDistanceField; } set { GPSDestDistanceField = value; } }

		string GPSProcessingMethodField;

		/// <summary>
		/// GPS processing method 
		/// </summary>
		[Exif(PropertyId = "{ushort=27}")]
		public string GPSProcessingMethod { get { return GPSProcessingMethodField; } set { GPSProcessingMethodField = value; } }

		string GPSAreaInformationField;

		/// <summary>
		/// GPS area information 
		/// </summary>
		[Exif(PropertyId = "{ushort=28}")]
		public string GPSAreaInformation { get { return GPSAreaInformationField; } set { GPSAreaInformationField = value; } }

		string GPSDateStampField;

		/// <summary>
		/// GPS date stamp 
		/// </summary>
		[Exif(PropertyId = "{ushort=29}")]
		public string GPSDateStamp { get { return GPSDateStampField; } set { GPSDateStampField = value; } }

		ushort? GPSDifferentialField;

		/// <summary>
		/// GPS differential 
		/// </summary>
		[Exif(PropertyId = "{ushort=30}")]
		public ushort? GPSDifferential { get { return GPSDifferentialField; } set { GPSDifferentialField = value; } }


		private Dictionary<string, object> Others = new Dictionary<string, object>();

		/// <summary>
		/// Converts the unsigned long value to Rational value
		/// </summary>
		public Rational GetRational(ulong val)
		{
			// Splits a packed 64-bit value: the high 32 bits become the denominator and the low 32
			// bits the numerator. Example: 0x0000000A_00000019 gives 25/10. A zero denominator is
			// replaced by 1, so a bare integer in the low half reads as that integer over one.
			Int32 den = (Int32)(val >> 32);
			return new Rational((Int32)(val & ((1L << 32) - 1)), den == 0 ? 1 : den);
		}

		/// <summary>
		/// Converts the signed long value to Rational value
		/// </summary>
		public Rational GetRational(long val)
		{
			// Same split as the unsigned overload. The shift is arithmetic here, so a negative
			// value carries its sign into the denominator, while the low half is cast to Int32 and
			// can come out negative on its own.
			Int32 den = (Int32)(val >> 32);
			return new Rational((Int32)(val & ((1L << 32) - 1)), den == 0 ? 1 : den);
		}

		/// <summary>
		/// Get longitude value in the DD.ddd format (DD+MM/60+SS/3600)
		/// </summary>
		/// <param name="isEast">Value of last direction</param>
		public double? GetLongitude(bool isEast = true)
		{
			// ----- Validate
			if (GPSLongitude == null)
				return null;
			// Only two- or three-part values are converted; other lengths yield null rather than a
			// partial coordinate.
			if (GPSLongitude.Length != 2 && GPSLongitude.Length != 3)
				return null;

			// ----- Converts
			double lon = GetCoordinate(GPSLongitude);

			// ----- Apply direction
			if (!string.IsNullOrEmpty(GPSLongitudeRef) && GPSLongitudeRef != "E")
				lon = -lon;

			return lon;
		}

		/// <summary>
		/// Get latitude value in the DD.ddd format (DD+MM/60+SS/3600)
		/// </summary>
		/// <param name="isNorth">Value of last direction</param>
		public double? GetLatitude(bool isNorth = true)
		{
			// ----- Validate
			if (GPSLatitude == null)
				return null;
			// Only two- or three-part values are converted; other lengths yield null.
			if (GPSLatitude.Length != 2 && GPSLatitude.Length != 3)
				return null;

			// ----- Converts
			double lat = GetCoordinate(GPSLatitude);

			// ----- Apply direction
			if (!string.IsNullOrEmpty(GPSLatitudeRef) && GPSLatitudeRef != "N")
				lat = -lat;

			return lat;
		}

		/// <summary>
		/// Computes DD.dddd coordinate version
		/// </summary>
		public double GetCoordinate(Rational[] val)
		{
			// Three parts are degrees, minutes and seconds. Example: 48/1, 51/1, 24/1 gives 48 +
			// 51/60 + 24/3600 = 48.8567.
			if (val.Length == 3)
			{
				double degree = val[0].ToDouble();
				double minutes = val[1].ToDouble();
				double seconds = val[2].ToDouble();
				return degree + minutes / 60.0 + seconds / 3600.0;
			}
			else
			{
				// Any other length takes only the first two parts, degrees and decimal minutes.
				// Example: 48/1, 5140/100 gives 48 + 51.40/60 = 48.8567. Callers must pass at
				// least two elements, or indexing throws.
				double degree = val[0].ToDouble();
				double minutes = val[1].ToDouble();
				return degree + minutes / 60.0;
			}
		}

		public void Read(BitmapMetadata metadata)
		{
			// A container that has extracted keys and is a JPEG is redirected to the GPS sub-block
			// in the EXIF APP1 segment. Anything that still is not in "gps" format afterwards is
			// ignored.
			if (metadata.Extract(false).Keys.Count > 0)
			{
				if (metadata.Format != "gps" && metadata.Format == "jpg")
					metadata = metadata.GetQuery("/app1/{ushort=0}/{ushort=34853}") as BitmapMetadata;
			}
			if (metadata == null || metadata.Format != "gps")
				return;

			// Each query is a path such as "/{ushort=2}"; dropping the leading slash gives the
			// form used in the Exif attributes, so FindProperty can match it.
			foreach (var query in metadata)
			{
				// ----- Retrieve attribute
				string name = query.Substring(1);
				PropertyInfo match = FindProperty(name);

				object value = null;
				try
				{
					// A failing read leaves value null, so the tag is skipped entirely and is not
					// stored in Others.
					value = metadata.GetQuery(query);
				}
				catch { }

				// ----- Found the corresponding property
				if (match != null && value != null)
				{
					try
					{
						// Rational arrays arrive as packed 64-bit integers and must be unpacked
						// element by element, because a direct SetValue would fail on the array
						// type.
						if (value.GetType() == typeof(ulong[]) && match.PropertyType == typeof(Rational[]))
						{
							ulong[] tab = (ulong[])value;
							match.SetValue(this, tab.Select(RationalFromUnsigned).ToArray(), null);
						}
						else if (value.GetType() == typeof(long[]) && match.PropertyType == typeof(Rational[]))
						{
							long[] tab = (long[])value;
							match.SetValue(this, tab.Select(RationalFromSigned).ToArray(), null);
						}
						else if (value is ulong && match.PropertyType == typeof(Rational?))
							match.SetValue(this, GetRational((ulong)value), null);
						else
							match.SetValue(this, value, null);
					}
					catch (Exception)
					{
						// When direct assignment throws, the value is retried through a
						// constructor on the property type that takes the raw value's type.
						try
						{
							ConstructorInfo ctor = match.PropertyType.GetConstructor(new Type[] { value.GetType() });
							if (ctor != null)
							{
								object converted = ctor.Invoke(new object[] { value });
								// Values that cannot be assigned in any way are kept in Others
								// under their query path instead of being lost. Others.Add throws
								// if the same query is seen twice.
								if (converted != null) match.SetValue(this, converted, null);
								else Others.Add(query, value);
							}
							else
								Others.Add(query, value);
						}
						catch (Exception)
						{
							if (value != null)
								Others.Add(query, value);
						}
					}
				}
				else
				{
					// Tags with no matching property are kept in Others by their query path.
					if (value != null)
						Others.Add(query, value);
				}
			}
		}

		/// <summary>
		/// Find the property that match the property id
		/// </summary>
		PropertyInfo FindProperty(string propid)
		{
			// A property name match comes first. Otherwise the search falls back to an Exif
			// attribute whose PropertyId equals the query text exactly, so the format "{ushort=N}"
			// must match character for character.
			PropertyInfo match = GetType().GetProperty(propid);
			if (match == null)
			{
				foreach (var property in GetType().GetProperties())
				{
					ExifAttribute attr = (from o in property.GetCustomAttributes(false).OfType<ExifAttribute>()
										  select o).FirstOrDefault();
					if (attr != null && attr.PropertyId == propid)
					{
						match = property;
						break;
					}
				}
			}
			return match;
		}

		/// <summary>
		/// Typed wrappers give Select a single overload to bind to for each array element type.
		/// </summary>
		private Rational RationalFromUnsigned(ulong packed)
		{
			return GetRational(packed);
		}

		private Rational RationalFromSigned(long packed)
		{
			return GetRational(packed);
		}
	}
}
