using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Specification for specific lengths, like ImageLengthType and value.
    /// The struct specifies a "length", a dimension of an image, a desired length, etc.
    // There are several ways to represent length, and some people do specify scales instead of sizes.
    // So we need a simple flexible way to specify those.
    // We also want to specify whether upscaling is allowed.
    /// "200" specifies 200 px at least
    /// "=200" specifies exactly 200 px always, scaled if needed
    /// "=200x100" specifies exactly 200 x 100 px always, scaled if needed
    /// "x2" is scale
    /// Format goes like this:
    /// 'width' ['x' 'height'] ( '~' | '&lt;' | '&lt;=' ) ( '#' | 'px' | 'mp' | 'mpx' | 'mpix' | 'mpixel' | 'mpixels')
    /// Where:
    ///     width is a positive real indicating the width
    ///     height is a positive real
    ///     
    /// For absolute units (and not percent), it is up to the user to understand DPI issues
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ImageLengthConverter))]
    public struct ImageLength
    {
        /// <summary>
        /// When true, ComputeScale caps the result at 1, so the output is never larger than the
        /// source; every preset and both public constructors default to true.
        /// </summary>
        private readonly bool _dontEnlarge;
        private readonly ImageLengthType _type;
        private readonly double _value1;
        private readonly double _value2;

        private static readonly ImageLength _original;
        private static readonly ImageLength _max;
        private static readonly ImageLength _thumbnail;
        private static readonly ImageLength _medium;
        private static readonly ImageLength _oneMegapixel;
        private static readonly ImageLength _twoMegapixels;

        static ImageLength()
        {
            _original = new ImageLength(ImageLengthType.None);
            // 65000 on the long edge with DontEnlarge acts as "largest size allowed": any image at
            // or below that size keeps scale 1.
            _max = new ImageLength(ImageLengthType.LongEdge, 65000, true);
            _thumbnail = new ImageLength(ImageLengthType.LongEdge, 160, true);
            _medium = new ImageLength(ImageLengthType.LongEdge, 512, true);
            _oneMegapixel = new ImageLength(ImageLengthType.Megapixels, 1, true);
            _twoMegapixels = new ImageLength(ImageLengthType.Megapixels, 2, true);
        }

        /// <summary>
        /// Only used for the Original preset. Its values are 0, which the public constructors
        /// reject, so None is reachable only through this path or default(ImageLength).
        /// </summary>
        private ImageLength(ImageLengthType type)
        {
            if (type != ImageLengthType.None)
            {
                throw new ArgumentOutOfRangeException("type must be None for this constructor");
            }
            _value1 = 0;
            _value2 = 0;
            _type = type;
            // None returns scale 1 before the DontEnlarge check, so this flag has no effect on the
            // result.
            _dontEnlarge = true;
        }

        /// <summary>
        /// TryParse specification, see class details
        /// </summary>
        /// <param name="s"></param>
        /// <param name="result"></param>
        public static bool TryParse(string s, out ImageLength result)
        {
            return TryParse(s, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Parse specification, see class details
        /// </summary>
        /// <param name="s"></param>
        public static ImageLength Parse(string s)
        {
            return Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parse specification, see class details
        /// </summary>
        /// <param name="s"></param>
        public static ImageLength Parse(string s, CultureInfo cultureInfo)
        {
            return ImageLengthConverter.ParseImageLength(s, cultureInfo);
        }

        /// <summary>
        /// TryParse(string)
        /// </summary>
        public static bool TryParse(string s, CultureInfo cultureInfo, out ImageLength result)
        {
            // Any parse failure, including a null string, turns into a false return instead of an
            // exception.
            try
            {
                result = ImageLengthConverter.ParseImageLength(s, cultureInfo);
                return true;
            }
            catch
            {
                // result becomes default(ImageLength): type None with zeros, which ComputeScale
                // treats as original size.
                result = new ImageLength();
                return false;
            }
        }


        /// <summary>
        /// Original size image
        /// </summary>
        public static ImageLength Original => _original;

        /// <summary>
        /// Maximum size image (largest value we can)
        /// </summary>
        public static ImageLength Max => _max;

        /// <summary>
        /// Thumbnail size image
        /// </summary>
        public static ImageLength Thumbnail => _thumbnail;

        /// <summary>
        /// Medium size image, between the thumbnail and full size
        /// </summary>
        public static ImageLength Medium => _medium;

        /// <summary>
        /// 1 megapixel image
        /// </summary>
        public static ImageLength OneMegapixel => _oneMegapixel;

        /// <summary>
        /// 2 megapixels image
        /// </summary>
        public static ImageLength TwoMegapixels => _twoMegapixels;


        /// <summary>
        /// Constructor, see class for details
        /// </summary>
        public ImageLength(ImageLengthType type, double value1, double value2, bool dontEnlarge = true)
        {
            if (type == ImageLengthType.Dimensions || type == ImageLengthType.WidthAndHeight)
            {
                if (value2 <= 0)
                {
                    throw new ArgumentOutOfRangeException("value2 must be greater than zero");
                }
            }
            else
            {
                // Single-value types always carry NaN in Value2, even when the caller passes a
                // number, so every instance of the same type and Value1 compares the same way.
                value2 = Double.NaN;
            }
            if (value1 <= 0)
            {
                throw new ArgumentOutOfRangeException("value1 must be greater than zero");
            }
            _value1 = value1;
            _value2 = value2;
            _type = type;
            _dontEnlarge = dontEnlarge;
        }

        /// <summary>
        /// Constructor, see class for details
        /// </summary>
        public ImageLength(ImageLengthType type, double value, bool dontEnlarge = true)
        {
            if (type == ImageLengthType.Dimensions || type == ImageLengthType.WidthAndHeight)
            {
                throw new ArgumentOutOfRangeException("type must not be Dimensions or WidthAndHeight for this constructor");
            }
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("value must be greater than zero");
            }
            _value1 = value;
            _value2 = double.NaN;
            _type = type;
            _dontEnlarge = dontEnlarge;
        }

        /// <summary>
        /// Whether or not the width/height/scale are treated as maximum values (smaller output conversion is allowed)
        /// </summary>
        public bool DontEnlarge => _dontEnlarge;

        /// <summary>
        /// The type of length specification
        /// </summary>
        public ImageLengthType LengthType => _type;

        /// <summary>
        /// The first value of the length specification
        /// </summary>
        public double Value1 => _value1;

        /// <summary>
        /// The second value of the length specification
        /// </summary>
        public double Value2 => _value2;

        /// <summary>
        /// Equality operator
        /// </summary>
        public static bool operator ==(ImageLength gl1, ImageLength gl2)
        {
            // Value2 is NaN for single-value types, so it is compared with double.Equals, which
            // treats NaN as equal to NaN.
            return (gl1.LengthType == gl2.LengthType &&
                    gl1.Value1 == gl2.Value1 &&
                    gl1.Value2.Equals(gl2.Value2) &&
                    gl1.DontEnlarge == gl2.DontEnlarge);
        }

        /// <summary>
        /// Inequality operator
        /// </summary>
        public static bool operator !=(ImageLength gl1, ImageLength gl2)
        {
            // This is written as the negation of ==, with Value2 compared the same way.
            return (gl1.LengthType != gl2.LengthType ||
                    gl1.Value1 != gl2.Value1 ||
                    !gl1.Value2.Equals(gl2.Value2) ||
                    gl1.DontEnlarge != gl2.DontEnlarge);
        }

        /// <summary>
        /// object.Equals
        /// </summary>
        public override bool Equals(object oCompare)
        {
            if (!(oCompare is ImageLength))
            {
                return false;
            }
            return (this == (ImageLength)oCompare);
        }

        /// <summary>
        /// object.Equals
        /// </summary>
        public bool Equals(ImageLength ImageLength)
        {
            return (this == ImageLength);
        }

        /// <summary>
        /// object.GetHashCode
        /// </summary>
        /// &lt;remarks&gt;Bitwise XOR for the hashcode of all the fields.&lt;/remarks&gt;
        public override int GetHashCode()
        {
            // XOR of the field hashes, so this stays consistent with == wherever == returns true.
            return (LengthType.GetHashCode() ^
                    Value1.GetHashCode() ^
                    Value2.GetHashCode() ^
                    DontEnlarge.GetHashCode());
        }

        /// <summary>
        /// Convert to string format specified above
        /// </summary>
        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        internal string ToString(CultureInfo cultureInfo)
        {
            return ImageLengthConverter.ToString(this, cultureInfo);
        }

        /// <summary>
        /// Compute the actual size based on an image size and dpi
        /// </summary>
        public Size ComputeSize(int pixelWidth, int pixelHeight, double dpiScale = 1)
        {
            double scale = ComputeScale(pixelWidth, pixelHeight, dpiScale);
            return new Size(pixelWidth * scale, pixelHeight * scale);
        }

        /// <summary>
        /// Compute the actual integer size based on an image size and dpi
        /// </summary>
        public void ComputeSize(int pixelWidth, int pixelHeight, out int outputWidth, out int outputHeight, out double outputScale)
        {
            outputScale = ComputeScale(pixelWidth, pixelHeight);
            // Rounding, then clamping to at least 1, means a tiny scale still gives a 1 px side
            // and never 0.
            outputWidth = (int)Math.Max(1, Math.Round(pixelWidth * outputScale));
            outputHeight = (int)Math.Max(1, Math.Round(pixelHeight * outputScale));
        }

        /// <summary>
        /// Compute the actual integer size based on an image size and dpi
        /// </summary>
        public void ComputeSize(int pixelWidth, int pixelHeight, out int outputWidth, out int outputHeight)
        {
            // This overload does not take dpiScale, so the default of 1 is used.
            double outputScale = ComputeScale(pixelWidth, pixelHeight);//no dpi!
            outputWidth = (int)Math.Max(1, Math.Round(pixelWidth * outputScale));
            outputHeight = (int)Math.Max(1, Math.Round(pixelHeight * outputScale));
        }

        /// <summary>
        /// Compute the actual integer size based on an image size and dpi
        /// </summary>
        public void ComputeSize(int pixelWidth, int pixelHeight, double dpiScale, out int outputWidth, out int outputHeight, out double outputScale)
        {
            outputScale = ComputeScale(pixelWidth, pixelHeight, dpiScale);
            outputWidth = (int)Math.Max(1, Math.Round(pixelWidth * outputScale));
            outputHeight = (int)Math.Max(1, Math.Round(pixelHeight * outputScale));
        }

        /// <summary>
        /// Compute the actual integer size based on an image size and dpi
        /// </summary>
        public void ComputeSize(int pixelWidth, int pixelHeight, double dpiScale, out int outputWidth, out int outputHeight)
        {
            double outputScale = ComputeScale(pixelWidth, pixelHeight, dpiScale);
            outputWidth = (int)Math.Max(1, Math.Round(pixelWidth * outputScale));
            outputHeight = (int)Math.Max(1, Math.Round(pixelHeight * outputScale));
        }


        /// <summary>
        /// Compute the actual scale based on an image size and dpi
        /// </summary>
        public double ComputeScale(int pixelWidth, int pixelHeight, double dpiScale = 1)
        {
            // None is checked before the pixel-size checks, so the original size accepts zero or
            // negative dimensions without throwing.
            if (LengthType == ImageLengthType.None)
            {
                return 1;
            }
            // Every other type divides by these sizes, so zero is rejected here rather than
            // producing Infinity or NaN.
            if (pixelWidth <= 0)
            {
                throw new ArgumentOutOfRangeException("pixelWidth must be greater than zero");
            }
            if (pixelHeight <= 0)
            {
                throw new ArgumentOutOfRangeException("pixelHeight must be greater than zero");
            }

            // Any type the switch does not list keeps 1.0 and still gets dpiScale and the enlarge
            // cap applied.
            double scale = 1.0;
            switch (LengthType)
            {
                case ImageLengthType.WidthAndHeight:
                    // WidthAndHeight fits inside the box without rotating. Example: 4000x3000 into
                    // 200x100 gives min(0.05, 0.0333), so 133x100.
                    scale = Math.Min(Value1 / pixelWidth, Value2 / pixelHeight);
                    break;
                case ImageLengthType.Dimensions:
                    // Dimensions fits the image into the box in either orientation and keeps the
                    // larger fit. Example: 4000x3000 into 200x100 gives min(0.05, 0.0333)=0.0333
                    // upright and min(0.025, 0.0667)=0.025 rotated, so 0.0333 is used.
                    scale = Math.Max(Math.Min(Value1 / pixelWidth, Value2 / pixelHeight), Math.Min(Value2 / pixelWidth, Value1 / pixelHeight));
                    break;
                case ImageLengthType.Scale:
                    scale = Value1;
                    break;
                case ImageLengthType.Width:
                    scale = Value1 / pixelWidth;
                    break;
                case ImageLengthType.Height:
                    scale = Value1 / pixelHeight;
                    break;
                case ImageLengthType.LongEdge:
                    scale = Value1 / Math.Max(pixelWidth, pixelHeight);
                    break;
                case ImageLengthType.ShortEdge:
                    scale = Value1 / Math.Min(pixelWidth, pixelHeight);
                    break;
                case ImageLengthType.Megapixels:
                    // Megapixels solves w*s * h*s = Value1 * 1,000,000. Example: 4000x3000 at 2 MP
                    // gives sqrt(2,000,000 / 12,000,000) ≈ 0.408, about 1633x1225. The area is an
                    // int product, so very large images can overflow it before the division.
                    scale = Math.Sqrt(Value1 * 1000000 / (pixelWidth * pixelHeight));
                    break;
            }

            // dpiScale is applied after the type-specific scale but before the DontEnlarge cap, so
            // a dpi factor can never push a capped result above 1.
            scale *= dpiScale;
            if (DontEnlarge)
            {
                // With DontEnlarge, a 100 px wide image asked for Width 200 stays at scale 1
                // instead of 2.
                scale = Math.Min(1, scale);
            }
            return scale;
        }
    }
}
