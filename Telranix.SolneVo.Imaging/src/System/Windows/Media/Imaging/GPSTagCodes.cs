namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// EXIF GPS IFD tag numbers (0 to 31, dense, as GPSMetadata indexes its query lists by value).
    /// </summary>
    public enum GPSTagCodes
    {
        /// <summary>
        /// Numbering starts at 0 with no gaps, so a code cast to int can index a list directly.
        /// </summary>
        GPSVersionID = 0,
        GPSLatitudeRef = 1,
        GPSLatitude = 2,
        GPSLongitudeRef = 3,
        GPSLongitude = 4,
        GPSAltitudeRef = 5,
        GPSAltitude = 6,
        GPSTimeStamp = 7,
        GPSSatellites = 8,
        GPSStatus = 9,
        GPSMeasureMode = 10,
        GPSDOP = 11,
        GPSSpeedRef = 12,
        GPSSpeed = 13,
        GPSTrackRef = 14,
        GPSTrack = 15,
        GPSImgDirectionRef = 16,
        GPSImgDirection = 17,
        GPSMapDatum = 18,
        GPSDestLatitudeRef = 19,
        GPSDestLatitude = 20,
        GPSDestLongitudeRef = 21,
        GPSDestLongitude = 22,
        GPSDestBearingRef = 23,
        GPSDestBearing = 24,
        GPSDestDistanceRef = 25,
        GPSDestDistance = 26,
        GPSProcessingMethod = 27,
        GPSAreaInformation = 28,
        GPSDateStamp = 29,
        GPSDifferential = 30,
        /// <summary>
        /// The last code is 31, so a list indexed by code needs 31 + 1 = 32 slots. A code added
        /// past 31 raises that count.
        /// </summary>
        GPSHPositioningError = 31
    }
}
