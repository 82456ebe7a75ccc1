using System;
using ColorManagement;

namespace Telranix.SolneVo.Icc
{
    /// <summary>
    /// Pixel layouts of IccRenderingTransform, as LittleCMS format words.
    /// </summary>
    public static class IccImageFormat
    {
        public static readonly uint IccFormatY_8 = LittleCms.TYPE_GRAY_8;
        public static readonly uint IccFormatY_16 = LittleCms.TYPE_GRAY_16;
        public static readonly uint IccFormatY_32F = LittleCms.TYPE_GRAY_FLT;
        public static readonly uint IccFormatRGB_8 = LittleCms.TYPE_RGB_8;
        public static readonly uint IccFormatBGR_8 = LittleCms.TYPE_BGR_8;
        public static readonly uint IccFormatBGRA_8 = LittleCms.TYPE_BGRA_8;
        public static readonly uint IccFormatRGB_16 = LittleCms.TYPE_RGB_16;
        public static readonly uint IccFormatRGBA_16 = LittleCms.TYPE_RGBA_16;
        public static readonly uint IccFormatRGBA_F32 = LittleCms.TYPE_RGBA_FLT;
        public static readonly uint IccFormatCMYK_8 = LittleCms.TYPE_CMYK_8;
    }

    /// <summary>
    /// An ICC profile opened from its bytes (lcms2).
    /// </summary>
    public sealed class WICColorContext : IDisposable
    {
        internal readonly ProfileHandle Profile;

        public WICColorContext(byte[] profileBytes)
        {
            Profile = LittleCms.OpenProfileFromMemory(profileBytes);
            if (Profile.IsInvalid)
            {
                throw new ArgumentException("The ICC profile cannot be read.", nameof(profileBytes));
            }
        }

        public void Dispose()
        {
            Profile.Dispose();
        }
    }

    /// <summary>
    /// A perceptual transform between two profiles and pixel layouts (lcms2). It keeps what it
    /// needs from the profiles, which may be disposed afterwards.
    /// </summary>
    public sealed class IccRenderingTransform : IDisposable
    {
        private const uint IntentPerceptual = 0;

        private readonly TransformHandle _transform;

        public IccRenderingTransform(WICColorContext source, uint sourceFormat, WICColorContext destination, uint destinationFormat)
        {
            _transform = LittleCms.CreateTransform(source.Profile, sourceFormat, destination.Profile, destinationFormat, IntentPerceptual, 0);
            if (_transform.IsInvalid)
            {
                throw new InvalidOperationException("The colour transform cannot be created.");
            }
        }

        /// <summary>
        /// Converts pixelCount pixels from source to destination.
        /// </summary>
        public void Transform(IntPtr source, IntPtr destination, int pixelCount)
        {
            LittleCms.cmsDoTransform(_transform, source, destination, (uint)pixelCount);
        }

        public void Dispose()
        {
            _transform.Dispose();
        }
    }
}
