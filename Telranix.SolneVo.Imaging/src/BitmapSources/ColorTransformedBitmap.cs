/*
 * Maps the requested ColorSpace to the matching dng color space singleton. It passes that,
 * together with the source, its profile and the target format, to the ColorSpaceConvertedBitmap
 * base.
 */
using System;
using System.Colorimetry;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Converts pixels tagged with an ICC profile into one of the standard RGB working spaces
    /// (ProPhoto, sRGB, Adobe RGB, ColorMatch).
    /// </summary>
    public class ColorTransformedBitmap : ColorSpaceConvertedBitmap
    {
        /// <summary>
        /// Needed by CustomBitmap.CreateInstanceCore, which creates clones through a non-public
        /// parameterless constructor.
        /// </summary>
        protected ColorTransformedBitmap()
        {
        }

        public ColorTransformedBitmap(BitmapSource source, ICCProfile sourceProfile, ColorSpace destinationSpace, PixelFormat format)
            : base(source, sourceProfile, ToDngColorSpace(destinationSpace), format)
        {
        }

        private static dng_color_space ToDngColorSpace(ColorSpace space)
        {
            if (ColorSpaces.ProPhotoRGB.Equals(space))
                return dng_space_ProPhoto.Instance;
            if (ColorSpaces.sRGB.Equals(space))
                return dng_space_sRGB.Instance;
            if (ColorSpaces.AdobeRGB.Equals(space))
                return dng_space_AdobeRGB.Instance;
            if (ColorSpaces.ColorMatchRGB.Equals(space))
                return dng_space_ColorMatch.Instance;

            // The mapping runs while the base constructor's arguments are evaluated, so an
            // unsupported space throws before any bitmap is built.
            throw new NotSupportedException("Color space not supported.");
        }

        public new ColorTransformedBitmap Clone()
        {
            return (ColorTransformedBitmap)base.Clone();
        }

        public new ColorTransformedBitmap CloneCurrentValue()
        {
            return (ColorTransformedBitmap)base.CloneCurrentValue();
        }
    }
}
