/*
 * Wraps bitmap metadata and attaches GPS accessors at construction; these stay null for any format
 * other than jpg or tiff.
 */
using System.Runtime.InteropServices.ComTypes;

namespace System.Windows.Media.Imaging
{
    public class PhotoMetadata : BaseMetadata
    {

        private readonly GPSMetadata? _gps;

        /// <summary>
        /// Constructor for <see cref="PhotoMetadata"/>
        /// </summary>
        public PhotoMetadata(BitmapMetadata metadata)
            : base(metadata)
        {
            _gps = GPSMetadata.Create(metadata);
        }

        public GPSMetadata? GPS => _gps;

    }

}
