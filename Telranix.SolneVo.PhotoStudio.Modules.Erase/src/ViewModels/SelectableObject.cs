/*
 * Holds one detected object of a picture as an 8-bit mask, placed in image coordinates by Bounds,
 * with its score, type, color and an optional outline geometry. The hit tests map image
 * coordinates to mask coordinates by subtracting Bounds.X and Bounds.Y. They then read mask bytes
 * through raw buffer pointers and compare them with a threshold. Union and UnionWithGeometry merge
 * several objects into one whose mask covers the union of their bounds. Disposal disposes the
 * mask's source bitmap when it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels
{
    /// <summary>
    /// Represents a colored object on a picture
    /// </summary>
    public sealed class SelectableObject : DisposableObject
    {
        /// <summary>
        /// Position and size of Mask in image pixels; every test below uses Bounds.X and Bounds.Y
        /// as the mask origin.
        /// </summary>
        public Int32Rect Bounds { get; set; }

        public float Score { get; set; }

        public DetectedObjectType ObjectType { get; set; }

        public Color Color { get; set; }

        public CastedBitmap Mask { get; set; }

        public Geometry Geometry { get; set; }

        /// <summary>
        /// Mask bitmap source for display purpose
        /// </summary>
        public BitmapSource DisplayMask => Mask;

        /// <summary>
        /// Cache for RedMask, built on first read; once set it is kept even if Mask is replaced
        /// later.
        /// </summary>
        internal CastedBitmap redMask;
        public CastedBitmap RedMask
        {
            get
            {
                if (redMask == null)
                {
                    // Shows the same mask pixels through a solid red palette, frozen so the result
                    // is read-only and can be shared across threads.
                    var palette = AutoDetectionHelper.CreateSolidPalette(Colors.Red);

                    redMask = new CastedBitmap(Mask.Source, PixelFormats.Indexed8, palette);
                    redMask.Freeze();
                }

                return redMask;
            }
        }

        /// <summary>
        /// Returns null for an empty list; otherwise the first object supplies the color, score,
        /// type and palette of the merged result. Example: bounds (10,20,30,40) and (25,5,10,10)
        /// give merged bounds (10,5,30,55), and the two masks land in the target at offsets (0,15)
        /// and (15,0).
        /// </summary>
        public static SelectableObject Union(IList<SelectableObject> objects)
        {
            // Build overall aggregated bounds
            if (objects.Count == 0)
            {
                return null;
            }

            Int32Rect bounds = objects[0].Bounds;

            for (var boundsIndex = 1; boundsIndex < objects.Count; boundsIndex++)
            {
                bounds = bounds.Union(objects[boundsIndex].Bounds);
            }

            // Build target
            var target = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Gray8);

            // Copy the initial data
            objects[0].Mask.TryGetBuffer(0, 0, out IntPtr sourceBuffer, out int sourceStride);

            // Each mask is written at its offset inside the merged bounds, and the copied region
            // is the size of that object's own bounds.
            IntPtr targetBuffer = target.BufferAt(objects[0].Bounds.X - bounds.X, objects[0].Bounds.Y - bounds.Y);
            IPP.Copy_8u_C1R(sourceBuffer, sourceStride, targetBuffer, target.Stride, objects[0].Bounds.OffsetTo(0, 0));

            // Add next data
            for (var objectIndex = 1; objectIndex < objects.Count; objectIndex++)
            {
                objects[objectIndex].Mask.TryGetBuffer(0, 0, out sourceBuffer, out sourceStride);

                targetBuffer = target.BufferAt(objects[objectIndex].Bounds.X - bounds.X, objects[objectIndex].Bounds.Y - bounds.Y);
                // Later masks are added into the target in place rather than copied, so where
                // masks overlap their values combine instead of the last one overwriting.
                IPP.Add_8u_C1IRSfs(sourceBuffer, sourceStride, targetBuffer, target.Stride, objects[objectIndex].Bounds.OffsetTo(0, 0), 0);
            }

            // Convert back to indexed 8
            var mask = new CastedBitmap(target, PixelFormats.Indexed8, objects[0].Mask.Palette);
            mask.Freeze();

            // Return a merge object
            return new SelectableObject()
            {
                // Color = Mask object color otherwise clearing not workable
                Color = objects[0].Color,
                Score = objects[0].Score,
                ObjectType = objects[0].ObjectType,
                Mask = mask,
                Bounds = bounds
            };
        }

        /// <summary>
        /// Performs the same merge as Union, plus the union of every object's Geometry; the
        /// resulting PathGeometry is frozen together with the mask.
        /// </summary>
        internal static SelectableObject UnionWithGeometry(IList<SelectableObject> objects)
        {
            // Build overall aggregated bounds
            if (objects.Count == 0)
            {
                return null;
            }

            Int32Rect bounds = objects[0].Bounds;

            for (var boundsIndex = 1; boundsIndex < objects.Count; boundsIndex++)
            {
                bounds = bounds.Union(objects[boundsIndex].Bounds);
            }

            // Build target
            var target = new IppMemoryBitmap(bounds.Width, bounds.Height, PixelFormats.Gray8);
            // Starts empty, so the first Combine yields the first object's outline as a
            // PathGeometry.
            var geometry = new PathGeometry();

            // Copy the initial data
            objects[0].Mask.TryGetBuffer(0, 0, out IntPtr sourceBuffer, out int sourceStride);

            IntPtr targetBuffer = target.BufferAt(objects[0].Bounds.X - bounds.X, objects[0].Bounds.Y - bounds.Y);
            IPP.Copy_8u_C1R(sourceBuffer, sourceStride, targetBuffer, target.Stride, objects[0].Bounds.OffsetTo(0, 0));

            // Copy the initial geometry
            geometry = Geometry.Combine(geometry, objects[0].Geometry, GeometryCombineMode.Union, null);

            // Add next data
            for (var objectIndex = 1; objectIndex < objects.Count; objectIndex++)
            {
                objects[objectIndex].Mask.TryGetBuffer(0, 0, out sourceBuffer, out sourceStride);

                targetBuffer = target.BufferAt(objects[objectIndex].Bounds.X - bounds.X, objects[objectIndex].Bounds.Y - bounds.Y);
                IPP.Add_8u_C1IRSfs(sourceBuffer, sourceStride, targetBuffer, target.Stride, objects[objectIndex].Bounds.OffsetTo(0, 0), 0);

                // Add next geometry data
                geometry = Geometry.Combine(geometry, objects[objectIndex].Geometry, GeometryCombineMode.Union, null);
            }

            // Convert back to indexed 8
            var mask = new CastedBitmap(target, PixelFormats.Indexed8, objects[0].Mask.Palette);
            mask.Freeze();

            geometry.Freeze();

            // Return a merge object
            return new SelectableObject()
            {
                // Color = Mask object color otherwise clearing not workable
                Color = objects[0].Color,
                Score = objects[0].Score,
                ObjectType = objects[0].ObjectType,
                Mask = mask,
                Bounds = bounds,
                Geometry = geometry
            };
        }

        /// <summary>
        /// Tests if a point is contained in the object mask
        /// </summary>
        public bool IntersectsWith(Int32Point point, byte threshold = 0)
        {
            // Example: with Bounds at (10,20), the point (12,25) reads the mask byte at (2,5).
            // With the default threshold of 0, any non-zero mask byte counts as a hit; a point
            // outside Bounds or an unreadable buffer gives false.
            if (!Bounds.Contains(point))
            {
                return false;
            }

            if (Mask.TryGetBuffer(point.X - Bounds.X, point.Y - Bounds.Y, out var buffer, out int stride))
            {
                unsafe
                {
                    return *(byte*)buffer > threshold;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests if the object mask, above the threshold, overlaps a non-zero pixel of an 8-bit
        /// gray bitmap (a brush or a hole mask) whose top-left corner lies at point.
        /// </summary>
        public bool IntersectsWith(Int32Point point, BitmapSource bitmap, byte threshold)
        {
            // Only the overlap of Bounds with the bitmap placed at point is examined. Example:
            // Bounds (0,0,100,100) and a 20x20 brush at (90,95) give area (90,95,10,5), which is
            // read from the brush starting at (0,0).
            var area = Bounds.Intersect(new Int32Rect(point.X, point.Y, bitmap.PixelWidth, bitmap.PixelHeight));
            if (!area.HasArea)
            {
                return false;
            }

            if (bitmap.Format != PixelFormats.Gray8)
            {
                // Converted so each pixel is one byte, which matches the stride of area.Width used
                // to copy it below.
                bitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Gray8, null, 0);
            }

            // Only the overlapping part of the bitmap is read.
            var pixels = new byte[area.Width * area.Height];
            bitmap.CopyPixels(new Int32Rect(area.X - point.X, area.Y - point.Y, area.Width, area.Height), pixels, area.Width, 0);
            for (int y = 0; y < area.Height; y++)
            {
                // Each row of the overlap is fetched separately; a row whose buffer can't be
                // obtained ends the test with false.
                if (!Mask.TryGetBuffer(area.X - Bounds.X, area.Y - Bounds.Y + y, out var buffer, out int stride))
                {
                    return false;
                }

                unsafe
                {
                    byte* mask = (byte*)buffer;
                    for (int x = 0; x < area.Width; x++)
                    {
                        // A hit needs both a mask byte above the threshold and a non-zero brush
                        // byte at the same image pixel.
                        if (mask[x] > threshold && pixels[y * area.Width + x] != 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests if the object mask has a pixel above the threshold inside an image area.
        /// </summary>
        public bool IntersectsWith(Int32Rect area, byte threshold)
        {
            // Clipped to Bounds first, so an area outside the object returns false without
            // touching the mask.
            area = Bounds.Intersect(area);
            if (!area.HasArea)
            {
                return false;
            }

            for (int y = 0; y < area.Height; y++)
            {
                if (!Mask.TryGetBuffer(area.X - Bounds.X, area.Y - Bounds.Y + y, out var buffer, out int stride))
                {
                    return false;
                }

                unsafe
                {
                    byte* mask = (byte*)buffer;
                    for (int x = 0; x < area.Width; x++)
                    {
                        if (mask[x] > threshold)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts the image pixels where both object masks are above the threshold.
        /// </summary>
        public int IntersectsWithPixelCount(SelectableObject other, byte threshold)
        {
            var area = Bounds.Intersect(other.Bounds);
            if (!area.HasArea)
            {
                return 0;
            }

            int count = 0;
            for (int y = 0; y < area.Height; y++)
            {
                // Both masks are addressed from the shared overlap, each relative to its own
                // Bounds; if either row is unavailable, the count gathered so far is returned.
                if (!Mask.TryGetBuffer(area.X - Bounds.X, area.Y - Bounds.Y + y, out var buffer, out int stride)
                    || !other.Mask.TryGetBuffer(area.X - other.Bounds.X, area.Y - other.Bounds.Y + y, out var otherBuffer, out int otherStride))
                {
                    return count;
                }

                unsafe
                {
                    byte* mask = (byte*)buffer;
                    byte* otherMask = (byte*)otherBuffer;
                    for (int x = 0; x < area.Width; x++)
                    {
                        // A pixel counts only when both bytes exceed the threshold; with a
                        // threshold of 0, that means any pixel that is non-zero in both masks.
                        if (mask[x] > threshold && otherMask[x] > threshold)
                        {
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the object mask opacity at a point
        /// </summary>
        public byte IntersectsWithOpacity(Int32Point point)
        {
            // Returns the raw mask byte rather than a hit flag; outside Bounds, or when no buffer
            // can be obtained, it reports 0.
            if (!Bounds.Contains(point))
            {
                return 0;
            }

            if (Mask.TryGetBuffer(point.X - Bounds.X, point.Y - Bounds.Y, out var buffer, out int stride))
            {
                unsafe
                {
                    return *(byte*)buffer;
                }
            }

            return 0;
        }

        /// <summary>
        /// Disposes the mask's underlying source when it implements IDisposable; a cached RedMask
        /// is built over that same source.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            (Mask.Source as IDisposable)?.Dispose();
            base.DisposeManagedResources();
        }
    }
}
