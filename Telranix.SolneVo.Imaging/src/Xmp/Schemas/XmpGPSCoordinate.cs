namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// exif:GPSLatitude and exif:GPSLongitude in XMP are specified to be in different units than in Exif.
	/// 
	/// There we are using two integer numerators. One to represent value in Degree, the other in Minutes. XMP uses one floating point number
	/// to represent both dimensions.
	/// 
	/// As a result, we are using this GPS class in replacement of the default EXIF class to bridge the definition.
	/// </summary>
	public class XmpGPSCoordinate : IXmpObject
	{
		private double totalDegrees;
		private GPSCoordinateK k;

		/// <summary>
		/// Degrees hold degrees, minutes and seconds in a single decimal number.
		/// </summary>
		public XmpGPSCoordinate(double degrees, GPSCoordinateK k)
		{
			this.totalDegrees = degrees;
			this.k = k;
		}

		public double TotalDegrees
		{
			get
			{
				return totalDegrees;
			}

			set
			{
				totalDegrees = value;
			}
		}

        public GPSCoordinateK K
		{
			get
			{
				return k;
			}

			set
			{
				k = value;
			}
		}

		public override string ToString()
		{
			return (string)GetValue();
		}

		/// <summary>
		/// Truncates each part. For example, 48.8584 gives 48 degrees, then 51.504 minutes gives
		/// 51, then 0.504 × 60 = 30.24 gives 30 seconds, so the result is "48,51,30" followed by K.
		/// </summary>
		public object GetValue()
		{
			// The cast truncates toward zero rather than rounding.
			int degrees = (int)totalDegrees;
			double totalMinutes = (totalDegrees - degrees) * 60;

			int minutes = (int)totalMinutes;

			// Fractional seconds are dropped.
			int seconds = (int)((totalMinutes - minutes) * 60);

			return string.Format("{0},{1},{2}{3}", degrees, minutes, seconds, k.ToString());
		}
	}
}
