/*
 * Supplies sky pixels for compositing. SkyCache decodes a sky file, or downsizes a cached copy, to
 * a requested size and keeps frozen frames keyed by size and file name. SkyModel holds a file's
 * native size plus its exposure and temperature. SkyBitmap scales a model to cover the output
 * width and a horizon fraction of its height, fixing scale and crop offsets in its constructor and
 * taking a lazy frame from the shared static cache, so decoding waits until pixels are first
 * copied.
 */
using Telranix.SolneVo.Imaging.AI;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Process-wide store of sky frames; TotalMemory adds each built frame's BufferSize and
    /// subtracts entries cleared for large sizes.
    /// </summary>
    public class SkyCache
    {
        public int TotalMemory { get; set; }

        /// <summary>
        /// Outer key is pixel size, inner key file name, so one file can be cached at several
        /// sizes; the dictionary is also the lock object.
        /// </summary>
        private readonly Dictionary<Int32Size, Dictionary<string, IppMemoryBitmap>> frames = new Dictionary<Int32Size, Dictionary<string, IppMemoryBitmap>>();
        /// <summary>
        /// Each call returns a new Lazy that does nothing until Value is read, so two Lazy objects
        /// for one key each run the lookup and build steps below.
        /// </summary>
        public Lazy<IppMemoryBitmap> GetSky(string fileName, Int32Size requestedSize)
        {
            return new Lazy<IppMemoryBitmap>(() => {
                IppMemoryBitmap result = null;
                IppMemoryBitmap largerSky = null;

                lock (frames)
                {
                    if (frames.TryGetValue(requestedSize, out var files))
                    {
                        files.TryGetValue(fileName, out result);
                    }

                    if (result == null)
                    {
                        // Falls back to a frame cached at exactly twice the width and height; e.g.
                        // a 500×250 request reuses a 1000×500 frame instead of decoding again.
                        if (frames.TryGetValue(new Int32Size(requestedSize.Width * 2, requestedSize.Height * 2), out var otherFiles))
                        {
                            otherFiles.TryGetValue(fileName, out largerSky);
                        }
                    }
                }

                if (result != null)
                    return result;

                IppMemoryBitmap frame = null;
                if (largerSky != null)
                {
                    // Frames built here are Rgb24, so the larger frame fits the three-channel
                    // 8-bit linear resize and the new frame keeps that format.
                    frame = new IppMemoryBitmap(requestedSize.Width, requestedSize.Height, largerSky.Format);
                    IPP.ResizeLinear_8u_C3R(largerSky.Buffer, largerSky.Size(), largerSky.Stride,
                        frame.Buffer, new Int32Point(0, 0), frame.Size(), frame.Stride);
                    frame.Freeze();
                }
                else
                {
                    // Only the first decoded frame is used, converted to Rgb24 and cubic-resized
                    // when needed, so every cached frame has its key's exact size.
                    using (var stream = DataItemHelper.GetStream(fileName))
                    {
                        BitmapSource bitmap = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0];
                        if (bitmap.Format != PixelFormats.Rgb24)
                            bitmap = new IppFormatConvertedBitmap(bitmap, PixelFormats.Rgb24);

                        if (bitmap.PixelWidth != requestedSize.Width || bitmap.PixelHeight != requestedSize.Height)
                            bitmap = new ResizedBitmap(bitmap, requestedSize.Width, requestedSize.Height, IppiInterpolationType.ippCubic);

                        frame = new IppMemoryBitmap(bitmap, bitmap.Bounds(), 0);
                        frame.Freeze();
                    }
                }

                lock (frames)
                {
                    if (!frames.TryGetValue(requestedSize, out var files))
                    {
                        files = new Dictionary<string, IppMemoryBitmap>();
                        frames.Add(requestedSize, files);
                    }

                    // Sizes over 65536 pixels keep one file each: 300×300 is 90000, so storing a
                    // new file drops the others and their buffer sizes; 256×256 is exactly 65536
                    // and keeps all.
                    if (requestedSize.Width * requestedSize.Height > 65536)
                    {
                        foreach (var f in files)
                            TotalMemory -= f.Value.BufferSize;

                        files.Clear();
                        files.Add(fileName, frame);
                    }
                    else
                    {
                        if (!files.ContainsKey(fileName))
                            files.Add(fileName, frame);
                    }

                    TotalMemory += frame.BufferSize;
                }

                return frame;
            });
        }
    }

    /// <summary>
    /// Native PixelWidth and PixelHeight set SkyBitmap's scale; Exposure and Temperature are read
    /// on every copy, so later changes affect later renders, and zero means no adjustment.
    /// </summary>
    public class SkyModel
    {
        private readonly string fileName;
        public string FileName => fileName;

        private readonly int pixelWidth;
        public int PixelWidth => pixelWidth;

        private readonly int pixelHeight;
        public int PixelHeight => pixelHeight;

        private double exposure;
        public double Exposure { get => exposure; set => exposure = value; }

        private double temperature;
        public double Temperature { get => temperature; set => temperature = value; }

        public SkyModel(string fileName, int width, int height)
        {
            this.fileName = fileName;
            this.pixelWidth = width;
            this.pixelHeight = height;
        }
    }

    public class SkyBitmap : CustomBitmap
    {
        // cache of skies.
        private static readonly SkyCache cache = new SkyCache();

        private readonly int pixelWidth;
        private readonly int pixelHeight;
        private readonly PixelFormat format;
        private readonly SkyModel model;
        private readonly int scaledWidth;
        private readonly int scaledHeight;
        private readonly int scaledHorizontalOffset;
        private readonly int scaledVerticalOffset;
        private readonly bool flip;
        private readonly IppiInterpolationType interpolationType;

        private readonly Lazy<IppMemoryBitmap> lazy;

        public static SkyCache Cache => cache;

        public SkyBitmap(SkyModel model, int pixelWidth, int pixelHeight, PixelFormat format, double horizon, bool flip, double scale, double horizontalOffset, double verticalOffset, IppiInterpolationType interpolationType = IppiInterpolationType.ippCubic)
        {
            this.model = model;
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            this.format = format;
            this.flip = flip;
            this.interpolationType = interpolationType;

            // Covers a width × horizon-height area, then multiplies by scale: output 1000×800 with
            // horizon 0.5 gives 1000×400; a 2000×1000 sky gives ratios 0.5 and 0.4, so ratio 0.5
            // and a 1000×500 sky.
            var width = pixelWidth;
            var height = (int)System.Math.Ceiling(horizon * pixelHeight);
            double widthRatio = (double)width / (double)model.PixelWidth;
            double heightRatio = (double)height / (double)model.PixelHeight;
            double ratio = System.Math.Max(widthRatio, heightRatio);
            ratio *= scale;
            this.scaledWidth = (int)System.Math.Round(this.model.PixelWidth * ratio);
            this.scaledHeight = (int)System.Math.Round(this.model.PixelHeight * ratio);

            // The pixels beyond the covered area are the panning room; an offset of 0 to 1 picks
            // the crop start, e.g. extraHeight 100 with verticalOffset 0.5 starts 50 pixels down.
            var extraWidth = this.scaledWidth - width;
            var extraHeight = this.scaledHeight - height;

            this.scaledHorizontalOffset = (int)System.Math.Round(horizontalOffset * extraWidth);
            this.scaledVerticalOffset = (int)System.Math.Round(verticalOffset * extraHeight);

            this.lazy = Cache.GetSky(this.model.FileName, new Int32Size(this.scaledWidth, this.scaledHeight));
        }

        public override int PixelWidth => pixelWidth;
        public override int PixelHeight => pixelHeight;
        public override PixelFormat Format => format;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            BitmapSource source = this.lazy.Value;
            Matrix transform = new Matrix();

            // With flip set the transform becomes the helper's horizontal-flip matrix for the
            // frame's size; the scale and translation below are appended after it, so mirroring
            // comes first.
            if (this.flip)
            {
                transform.ScaleAt(-1, 0, source.PixelWidth*0.5, 0);
                transform = RotateFlipHelper.GetTransform(System.Drawing.RotateFlipType.RotateNoneFlipX, source.PixelWidth, source.PixelHeight);
            }
           
            // Frames come from the cache at scaledWidth×scaledHeight, so both ratios are 1 when
            // the frame has the requested size.
            var scaleX = (double)this.scaledWidth / (double)source.PixelWidth;
            var scaleY = (double)this.scaledHeight / (double)source.PixelHeight;

           
            transform.Scale(scaleX, scaleY);
            transform.Translate(-this.scaledHorizontalOffset * scaleX, -this.scaledVerticalOffset * scaleY);

            source = new WarpAffineBitmap(source, transform, BitmapSources.WarpInterpolationType.Cubic, false);

            // White balance and exposure both work on Rgb128Float; the format check means one
            // conversion even when both run.
            if (!model.Temperature.IsZero())
            {
                if (source.Format != PixelFormats.Rgb128Float)
                    source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb128Float);

                source = new WhiteBalanceBitmap(source, model.Temperature);
            }

            if (!model.Exposure.IsZero())
            {
                if (source.Format != PixelFormats.Rgb128Float)
                    source = new IppFormatConvertedBitmap(source, PixelFormats.Rgb128Float);

                source = new LutExposureBitmap(source, model.Exposure);
            }

            if (source.Format != this.Format)
                source = new IppFormatConvertedBitmap(source, this.Format);

            sourceRect = sourceRect.Intersect(source.Bounds());

            source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }
    }
}
