/*
 * Holds optional redness maxima (Dmax, Lmax, Fmax) and median and closing radii on top of a
 * chained source. The bitmap reports a grayscale output format. Its depth follows the source's
 * bytes per channel unless the caller passes a format, which then takes precedence.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FinalRednessBitmap : ChainedBitmap
    {
        private PixelFormat _destinationFormat;
        private int _medianRadius;
        private int _closeRadius;

        public float? Dmax { get; set; }
        public float? Lmax { get; set; }
        public float? Fmax { get; set; }

        public FinalRednessBitmap(BitmapSource source, float? Dmax, float? Lmax, float? Fmax, PixelFormat? destinationFormat, int medianRadius = 0, int closeRadius = 0) : base(source)
        {
            _medianRadius = medianRadius;
            _closeRadius = closeRadius;
            this.Dmax = Dmax;
            this.Lmax = Lmax;
            this.Fmax = Fmax;

            int bytesPerChannel = source.Format.BytesPerChannel();
            int channels = Source.Format.ChannelCount();
            // 4 bytes per channel gives Gray32Float and 2 gives Gray16. Any other width, such as
            // 1, falls back to Gray8.
            if (bytesPerChannel == 4) _destinationFormat = PixelFormats.Gray32Float;
            else if (bytesPerChannel == 2) _destinationFormat = PixelFormats.Gray16;
            else _destinationFormat = PixelFormats.Gray8;
            // Applied after the automatic pick, so a caller-supplied format always overrides it.
            if (destinationFormat != null) _destinationFormat = destinationFormat.Value;
        }

        public override PixelFormat Format
        {
            get { return _destinationFormat; }
        }
    }
}
