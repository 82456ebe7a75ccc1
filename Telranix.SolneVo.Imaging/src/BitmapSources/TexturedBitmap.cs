/*
 * Fills a bitmap's pixels with an image texture, warped to the bitmap's size and then blended over
 * the pixels of the chained source. Update picks the interpolation, opacity and blend mode, gets a
 * lazily loaded texture from a cache shared by every instance, and sets up a lazy affine transform
 * that either covers the target at one uniform scale or stretches the texture to fill it, turning
 * it a quarter turn when the orientations differ. CopyPixelsCore forces the texture and the
 * transform, warps the requested rectangle, and either writes it straight into the output or
 * blends it over the base pixels.
 */
using Telranix.SolneVo.Core;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
#pragma warning disable CS8603

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class TexturedBitmap : ChainedBitmap
    {
        /// <summary>
        /// One cache for the whole process, set by the static constructor and exposed through
        /// TexCache, so repeated requests for a texture can share one load.
        /// </summary>
        private static readonly TextureCache textureCache;

        public static TextureCache TexCache
        {
            get
            {
                return textureCache;
            }
        }

        /// <summary>
        /// Update rebuilds this, and it is evaluated at the first CopyPixelsCore, because it needs
        /// the texture's dimensions and those exist only once the lazy texture has loaded.
        /// </summary>
        private Lazy<double[,]> affineCoefficients;

        private Lazy<IppImage> texture;

        private IppiInterpolationType interpolation;

        private double cubicB;

        private double cubicC;

        private float opacityValue;

        private TextureBlendMode blendMode;

        public TexturedBitmap(BitmapSource source, string textureFileName, Int32Size requestedSize, TextureBlendMode mode, WarpInterpolationType interpolationType, double opacity, bool fill, double offsetX, double offsetY) : base(source)
        {
            // Plain Cubic leaves B and C as they are, so a new instance starts from B = 0 (the
            // field default) and C = 0.5. A later Update with Cubic keeps whatever pair the
            // previous variant or the setters left.
            cubicC = 0.5;
            Update(textureFileName, requestedSize, mode, interpolationType, opacity, fill, offsetX, offsetY);
        }

        public void Update(string textureFileName, Int32Size requestedSize, TextureBlendMode mode, WarpInterpolationType interpolationType, double opacity, bool fill, double offsetX, double offsetY)
        {
            // A value not listed here leaves interpolation unchanged. CopyPixelsCore uses nearest
            // for anything that is not cubic or linear.
            switch (interpolationType)
            {
                case WarpInterpolationType.Nearest:
                    interpolation = IppiInterpolationType.ippNearest;
                    break;
                case WarpInterpolationType.Linear:
                    interpolation = IppiInterpolationType.ippLinear;
                    break;
                case WarpInterpolationType.Cubic:
                    interpolation = IppiInterpolationType.ippCubic;
                    break;
                case WarpInterpolationType.Cubic_BSpline:
                    interpolation = IppiInterpolationType.ippCubic;
                    cubicB = 1.0;
                    cubicC = 0.0;
                    break;
                case WarpInterpolationType.Cubic_CatmullRom:
                    interpolation = IppiInterpolationType.ippCubic;
                    cubicB = 0.0;
                    cubicC = 0.5;
                    break;
                case WarpInterpolationType.Cubic_B05C03:
                    interpolation = IppiInterpolationType.ippCubic;
                    cubicB = 0.5;
                    cubicC = 0.3;
                    break;
            }

            opacityValue = (float)opacity;
            blendMode = mode;
            // The Uri is discarded. Building it throws UriFormatException when the name is not an
            // absolute URI, so a relative name fails here, before the cache is asked.
            new Uri(textureFileName, UriKind.Absolute);
            texture = TexCache.GetTexture(textureFileName, requestedSize);
            affineCoefficients = new Lazy<double[,]>(delegate
            {
                IppImage textureImage = texture.Value;
                bool textureLandscape = textureImage.Width > textureImage.Height;
                bool targetLandscape = PixelWidth > PixelHeight;
                // Rotation is needed only when both images are non-square and one is landscape
                // while the other is portrait. For example, a 3000x2000 texture on a 1000x2000
                // target rotates, so textureWidth becomes 2000 and textureHeight becomes 3000.
                bool rotate = textureImage.Width != textureImage.Height && PixelWidth != PixelHeight && !(textureLandscape == targetLandscape);
                int textureWidth = (rotate ? textureImage.Height : textureImage.Width);
                int textureHeight = (rotate ? textureImage.Width : textureImage.Height);
                double scaleX = (double)textureWidth / (double)PixelWidth;
                double scaleY = (double)textureHeight / (double)PixelHeight;
                // Taking the smaller ratio as a uniform scale makes the texture cover the whole
                // target, cropping the longer side. With fill, each axis keeps its own ratio, so
                // the texture is stretched to fit exactly.
                double scale = System.Math.Min(scaleX, scaleY);
                if (!fill)
                {
                    scaleX = scale;
                    scaleY = scale;
                }
                else if (rotate)
                {
                    // The quarter turn exchanges the axes that the two scales act on, so a
                    // stretched fill swaps them to land on the right dimensions.
                    double swap = scaleX;
                    scaleX = scaleY;
                    scaleY = swap;
                }

                // The offset spreads the cropped overhang. For a 2000x1000 texture on a 1000x1000
                // target, the scale is 1, so translationX = (1000 - 2000) * offsetX, which gives
                // -500 for offsetX 0.5 and centres the texture. Fill has no overhang, so the
                // offset is ignored.
                double translationX = (fill ? 0.0 : ((scaleX * (double)PixelWidth - (double)textureWidth) * offsetX));
                double translationY = (fill ? 0.0 : ((scaleY * (double)PixelHeight - (double)textureHeight) * offsetY));
                CompositeTransform transform = new CompositeTransform
                {
                    ScaleX = 1.0 / scaleX,
                    ScaleY = 1.0 / scaleY,
                    TranslationX = translationX / scaleX,
                    TranslationY = translationY / scaleY
                };
                if (rotate)
                {
                    // Turning -90° about the origin moves the texture into negative y. The added
                    // translation equal to its scaled extent brings it back into the target.
                    transform.RotationAngle = -90.0;
                    transform.CenterX = 0.0;
                    transform.CenterY = 0.0;
                    transform.TranslationY += (double)textureHeight / scaleX;
                }

                // Flattens the composite matrix into the coefficient array that the IPP affine
                // warps take; ippWarpForward below applies them from texture to target.
                return transform.Value.AffineCoeffs();
            });
        }

        /// <summary>
        /// CopyPixelsCore reads B and C on every cubic warp, so a change here takes effect at the
        /// next copy without calling Update.
        /// </summary>
        public double CubicB
        {
            get
            {
                return cubicB;
            }
            set
            {
                cubicB = value;
            }
        }

        public double CubicC
        {
            get
            {
                return cubicC;
            }
            set
            {
                cubicC = value;
            }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // Evaluating texture before affineCoefficients matters only for clarity, since the
            // coefficient factory itself forces the texture.
            IppImage textureImage = texture.Value;
            double[,] coefficients = affineCoefficients.Value;
            Int32Size textureSize = textureImage.Size;
            Int32Size targetSize = new Int32Size(PixelWidth, PixelHeight);
            Int32Point origin = System.Windows.Int32RectExtensions.TopLeft(sourceRect);
            Int32Size size = System.Windows.Int32RectExtensions.Size(sourceRect);
            double[] borderValues = new double[4];
            IppiWarpDirection direction = IppiWarpDirection.ippWarpForward;
            Int32Thickness warpedBorder = default(Int32Thickness);
            // The warp output covers only the requested rectangle. Passing the full target size
            // with origin lets the full-frame coefficients place this tile at its true position.
            IppImage warped = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, warpedBorder, true, "1");
            if (interpolation == IppiInterpolationType.ippCubic)
            {
                // ippBorderRepl repeats the texture's edge pixels where the mapping reaches past
                // its bounds.
                IPP.WarpAffineCubic_8u_C3R((nint)textureImage, textureSize, textureImage.Stride, (nint)warped, targetSize, warped.Stride, origin, size, coefficients, direction, cubicB, cubicC, IppiBorderType.ippBorderRepl, borderValues, false);
            }
            else if (interpolation == IppiInterpolationType.ippLinear)
            {
                IPP.WarpAffineLinear_8u_C3R((nint)textureImage, textureSize, textureImage.Stride, (nint)warped, targetSize, warped.Stride, origin, size, coefficients, direction, IppiBorderType.ippBorderRepl, borderValues, false);
            }
            else
            {
                IPP.WarpAffineNearest_8u_C3R((nint)textureImage, textureSize, textureImage.Stride, (nint)warped, targetSize, warped.Stride, origin, size, coefficients, direction, IppiBorderType.ippBorderRepl, borderValues, false);
            }

            // A full-opacity alpha blend would just replace the base pixels, so the warp converts
            // straight into the output and the chained source is never read. This path and the
            // blend path both assume the output buffer is four 32-bit floats per pixel.
            if (blendMode == TextureBlendMode.AlphaBlend && opacityValue == 1f)
            {
                // Maps bytes 0..255 onto 0..1 floats in the first three channels. AC4 leaves the
                // fourth channel of the destination untouched.
                IPP.Scale_8u32f_C3AC4R((nint)warped, warped.Stride, buffer, stride, warped.Bounds, 0f, 1f);
                warped.Dispose();
            }
            else
            {
                // Writes the base image into buffer first so the blend below can combine the
                // texture over it in place.
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                Int32Thickness blendedBorder = default(Int32Thickness);
                IppImage blended = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, blendedBorder, true, "1");
                IPP.Scale_8u32f_C3AC4R((nint)warped, warped.Stride, (nint)blended, blended.Stride, warped.Bounds, 0f, 1f);
                warped.Dispose();
                // Casting blendMode to uint passes its enum value straight to the native blend as
                // the mode code. opacityValue weights the texture layer.
                IPP.Blend_32f_C4IR((nint)blended, blended.Stride, buffer, stride, blended.Size, (uint)blendMode, opacityValue);
                blended.Dispose();
            }
        }

        static TexturedBitmap()
        {
            // Runs once before any instance is created or TexCache is read, so GetTexture always
            // has a cache to use.
            textureCache = new TextureCache();
        }
    }
}
