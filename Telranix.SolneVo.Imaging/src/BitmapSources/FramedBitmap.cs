/*
 * Builds a larger Rgba128Float bitmap that places the source inside padding and draws up to four
 * side strips over its edges. The constructor works out the padding and strip thickness from scale
 * and loads each strip once as premultiplied floats. CopyPixelsCore then clears the requested rect
 * and copies in the part of the source it covers. For each pixel it samples every strip that
 * reaches that pixel and composites it on top. CopyCore hands the computed sizes and strips to
 * clones.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Puts a frame around an Rgba128Float source. Sides are left, top, right, bottom; each
    /// strip image is drawn as the top side and turned for the others (left a quarter turn
    /// anticlockwise, right clockwise, bottom a half turn), stretched over the whole edge and
    /// scale times its thickness. The canvas grows by the opaque part of each side, rounded up;
    /// the rest of the strip overlaps the picture unless DontOverlap is set. A colour with
    /// non-zero alpha tints the strips.
    /// </summary>
    public class FramedBitmap : ChainedBitmap
    {
        #region Fields
        /// <summary>
        /// Canvas growth on each side, in pixels: the opaque part of that side's strip times scale,
        /// rounded up.
        /// </summary>
        private Int32Thickness _padding;
        /// <summary>
        /// How far each strip reaches in from the canvas edge, in pixels; zero for a side without
        /// an image.
        /// </summary>
        private int[] _thickness;
        /// <summary>
        /// Decoded strips indexed left, top, right, bottom; null where the side has no image.
        /// </summary>
        private Strip[] _strips;
        private Color _color;
        private bool _dontOverlap;
        #endregion

        /// <summary>
        /// A side image as premultiplied RGBA floats.
        /// </summary>
        private sealed class Strip
        {
            public int Width;
            public int Height;
            public float[] Pixels;
        }

        #region Constructors
        protected FramedBitmap()
        {
        }

        public FramedBitmap(BitmapSource source, FrameSide[] sides, double scale, Color color)
            : base(source)
        {
            _color = color;
            // Rounding up keeps the opaque part outside the picture, e.g. OpaqueWidth 15 at scale
            // 0.5 gives 7.5, so the padding is 8.
            _padding = new Int32Thickness(
                (int)Math.Ceiling(sides[0].OpaqueWidth * scale),
                (int)Math.Ceiling(sides[1].OpaqueWidth * scale),
                (int)Math.Ceiling(sides[2].OpaqueWidth * scale),
                (int)Math.Ceiling(sides[3].OpaqueWidth * scale));
            _thickness = new int[4];
            _strips = new Strip[4];
            for (int i = 0; i < 4; i++)
            {
                // A side without an image keeps a null strip and a thickness of zero, and
                // CopyPixelsCore skips it.
                if (sides[i]?.ImagePath == null)
                    continue;
                // The thickness counts from the outer canvas edge. Any part of it beyond the
                // padding overlaps the picture.
                _thickness[i] = (int)Math.Ceiling(sides[i].Height * scale);
                _strips[i] = LoadStrip(sides[i].ImagePath, color);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// When set, the strips are drawn only outside the picture.
        /// </summary>
        public bool DontOverlap
        {
            get => _dontOverlap;
            set => _dontOverlap = value;
        }

        /// <summary>
        /// The width and height include the padding, so callers ask for rects in canvas
        /// coordinates.
        /// </summary>
        public override int PixelWidth => Source.PixelWidth + _padding.Left + _padding.Right;

        public override int PixelHeight => Source.PixelHeight + _padding.Top + _padding.Bottom;

        #endregion

        private static Strip LoadStrip(string path, Color color)
        {
            // OnLoad decodes the whole file now, so the pixels stay available after this call
            // returns.
            var decoder = BitmapDecoder.Create(new Uri(path, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            // Pbgra32 gives premultiplied bytes in B, G, R, A order, which the loop below reorders
            // to R, G, B, A.
            var bitmap = new FormatConvertedBitmap(decoder.Frames[0], PixelFormats.Pbgra32, null, 0);
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            byte[] bytes = new byte[width * height * 4];
            bitmap.CopyPixels(bytes, width * 4, 0);

            // Tint multiplies the colour channels; premultiplied values stay premultiplied.
            bool tint = color.A != 0;
            float r = tint ? color.R / 255f : 1f;
            float g = tint ? color.G / 255f : 1f;
            float b = tint ? color.B / 255f : 1f;
            float[] pixels = new float[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                // The tint scales only the colour channels. For example, a colour with G = 128
                // multiplies green by about 0.502 and leaves alpha unchanged.
                pixels[i * 4] = bytes[i * 4 + 2] / 255f * r;
                pixels[i * 4 + 1] = bytes[i * 4 + 1] / 255f * g;
                pixels[i * 4 + 2] = bytes[i * 4] / 255f * b;
                pixels[i * 4 + 3] = bytes[i * 4 + 3] / 255f;
            }
            return new Strip { Width = width, Height = height, Pixels = pixels };
        }

        /// <summary>
        /// Bilinear sample of the strip at (u, v), both in 0..1 of its length and thickness.
        /// </summary>
        private static void Sample(Strip strip, float u, float v, Span<float> rgba)
        {
            // Texel centres lie at half-pixel offsets, and edges clamp. With Width 4 and u = 0.5,
            // x = 1.5, so texels 1 and 2 are mixed half and half.
            float x = Math.Clamp(u * strip.Width - 0.5f, 0f, strip.Width - 1);
            float y = Math.Clamp(v * strip.Height - 0.5f, 0f, strip.Height - 1);
            int x0 = (int)x;
            int y0 = (int)y;
            int x1 = Math.Min(x0 + 1, strip.Width - 1);
            int y1 = Math.Min(y0 + 1, strip.Height - 1);
            float fx = x - x0;
            float fy = y - y0;
            for (int c = 0; c < 4; c++)
            {
                float top = strip.Pixels[(y0 * strip.Width + x0) * 4 + c] * (1 - fx) + strip.Pixels[(y0 * strip.Width + x1) * 4 + c] * fx;
                float bottom = strip.Pixels[(y1 * strip.Width + x0) * 4 + c] * (1 - fx) + strip.Pixels[(y1 * strip.Width + x1) * 4 + c] * fx;
                rgba[c] = top * (1 - fy) + bottom * fy;
            }
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The compositing below reads and writes four floats per pixel, so no other format is
            // handled.
            if (Format != PixelFormats.Rgba128Float)
                throw new NotSupportedException("PixelFormat not supported");

            int width = PixelWidth;
            int height = PixelHeight;
            // The picture's rect on the canvas, used both for copying the source and for the
            // DontOverlap test.
            var picture = new Int32Rect(_padding.Left, _padding.Top, Source.PixelWidth, Source.PixelHeight);

            // Clear, then copy the part of the picture the rect covers.
            for (int y = 0; y < sourceRect.Height; y++)
                new Span<float>((void*)(buffer + y * stride), sourceRect.Width * 4).Clear();
            // The rect outside the picture stays zeroed, which is transparent black, until strips
            // are drawn over it.
            Int32Rect inside = sourceRect.Intersect(picture);
            if (inside.HasArea)
            {
                // Each Rgba128Float pixel is 16 bytes. The source rect is shifted back into source
                // coordinates by the padding.
                IntPtr target = buffer + (inside.Y - sourceRect.Y) * stride + (inside.X - sourceRect.X) * 16;
                Source.CopyPixels(new Int32Rect(inside.X - picture.X, inside.Y - picture.Y, inside.Width, inside.Height), target, bufferSize - (int)(target - buffer), stride);
            }

            Span<float> ov = stackalloc float[4];
            for (int y = 0; y < sourceRect.Height; y++)
            {
                float* row = (float*)(buffer + y * stride);
                int py = sourceRect.Y + y;
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    int px = sourceRect.X + x;
                    // With DontOverlap set, pixels inside the picture keep the source values and
                    // get no strip.
                    if (_dontOverlap && picture.Contains(px, py))
                        continue;
                    // Sides are composited in index order, so where strips meet at a corner the
                    // later side lies on top.
                    for (int side = 0; side < 4; side++)
                    {
                        Strip strip = _strips[side];
                        if (strip == null)
                            continue;
                        int t = _thickness[side];
                        float u, v;
                        switch (side)
                        {
                            // Each case maps the canvas pixel into the strip's length u and depth
                            // v. v = 0 is the outer canvas edge. The left strip runs bottom to
                            // top, and the bottom strip runs right to left, matching the turns.
                            case 0: if (px >= t) continue; u = (height - py - 0.5f) / height; v = (px + 0.5f) / t; break;
                            case 1: if (py >= t) continue; u = (px + 0.5f) / width; v = (py + 0.5f) / t; break;
                            case 2: if (px < width - t) continue; u = (py + 0.5f) / height; v = (width - px - 0.5f) / t; break;
                            default: if (py < height - t) continue; u = (width - px - 0.5f) / width; v = (height - py - 0.5f) / t; break;
                        }
                        Sample(strip, u, v, ov);
                        // Premultiplied strip over the straight-alpha pixel.
                        float* p = row + x * 4;
                        // Premultiplied strip over straight-alpha pixel. For example, strip alpha
                        // 0.5 with premultiplied 0.4, over an opaque pixel of 0.2, gives alpha 1
                        // and colour 0.4 + 0.2·0.5 = 0.5.
                        float a = ov[3];
                        float outA = a + p[3] * (1 - a);
                        for (int c = 0; c < 3; c++)
                            p[c] = outA > 0 ? (ov[c] + p[c] * p[3] * (1 - a)) / outA : 0f;
                        p[3] = outA;
                    }
                }
            }
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The arrays are assigned by reference, so a clone shares the loaded strips and
            // thickness array with its source.
            var source = (FramedBitmap)sourceBitmap;
            _padding = source._padding;
            _thickness = source._thickness;
            _strips = source._strips;
            _color = source._color;
            _dontOverlap = source._dontOverlap;
        }

        public new FramedBitmap Clone()
        {
            return (FramedBitmap)base.Clone();
        }

        public new FramedBitmap CloneCurrentValue()
        {
            return (FramedBitmap)base.CloneCurrentValue();
        }
    }
}
