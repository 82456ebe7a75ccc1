namespace Telranix.SolneVo.Imaging.Helpers
{
    using System.Windows;
    using Telranix;
    using Telranix.SolneVo;
    using Telranix.SolneVo.Imaging;
    using Telranix.SolneVo.Imaging.BitmapSources;

    /// <summary>
    /// Check Bounds for ROI.
    /// </summary>
    public static class BoundsHelper
    {
        /// <summary>
        /// Check bounds for single 
        /// </summary>
        public static bool CheckBounds(ref Point srcPt, ref Point dstPt, ref Point bruPt, ref double width, ref double height, Rect srcBounds, Rect dstBounds, Rect brushBounds)
        {
            // Points are first made relative to their own bounds, so one shared width and height
            // can be clipped against all three areas at once; the absolute positions are restored
            // at the end.
            srcPt.X = srcPt.X - srcBounds.X;    ////commpute offsets
            srcPt.Y = srcPt.Y - srcBounds.Y;
            dstPt.X = dstPt.X - dstBounds.X;
            dstPt.Y = dstPt.Y - dstBounds.Y;
            bruPt.X = bruPt.X - brushBounds.X;
            bruPt.Y = bruPt.Y - brushBounds.Y;
            // The most negative coordinate among the three decides the left clip, because every
            // point has to move right by the same amount to keep them aligned.
            double l = System.Math.Min(srcPt.X, System.Math.Min(dstPt.X, bruPt.X));             ////is ok
            double t = System.Math.Min(srcPt.Y, System.Math.Min(dstPt.Y, bruPt.Y));
            if (l < 0.0f)
            {
                // Subtracting a negative l shifts each point right by |l|. Example: src at -3 and
                // dst at 5 become 0 and 8, and a width of 10 becomes 7.
                srcPt.X = srcPt.X - l;     ////new pt = old + abs(l)
                dstPt.X = dstPt.X - l;
                bruPt.X = bruPt.X - l;
                width = width + l;           //// crop = old - abs(l)
            }

            if (t < 0.0f)
            {
                srcPt.Y = srcPt.Y - t;     ////new pt = old + abs(t)
                dstPt.Y = dstPt.Y - t;
                bruPt.Y = bruPt.Y - t;
                height = height + t;          ////crop = old - abs(t)
            }

            // A region that lies wholly left of or above any of the bounds ends up with no width
            // or height, so it is rejected before the right and bottom clip.
            if (width <= 0.0f || height <= 0.0f)
            {
                return false;            ////nothing to do
            }

            // r is how far the farthest-reaching point runs past the right edge of its own bounds.
            // Example: a point at 90 in bounds 100 wide with width 20 gives r = 10, so width
            // becomes 10.
            double r = System.Math.Max(bruPt.X - brushBounds.Width, System.Math.Max(dstPt.X - dstBounds.Width, srcPt.X - srcBounds.Width)) + width;////first condition = d or s, second = bh or dh, third = height
            double bo = System.Math.Max(bruPt.Y - brushBounds.Height, System.Math.Max(dstPt.Y - dstBounds.Height, srcPt.Y - srcBounds.Height)) + height;

            if (r > 0.0f)
            {
                width = width - r;
            }

            if (bo > 0.0f)
            {
                height = height - bo;
            }

            if (width <= 0.0f || height <= 0.0f)
            {
                return false;       ////nothing to do
            }

            // Adding the bounds origins back turns the clipped points into the caller's coordinate
            // space again. This is only reached on success, so on a false return the ref points
            // are left relative.
            srcPt.X = srcPt.X + srcBounds.X;          ////commpute offsets
            srcPt.Y = srcPt.Y + srcBounds.Y;
            dstPt.X = dstPt.X + dstBounds.X;
            dstPt.Y = dstPt.Y + dstBounds.Y;
            bruPt.X = bruPt.X + brushBounds.X;
            bruPt.Y = bruPt.Y + brushBounds.Y;
            return true;
        }

        /// <summary>
        /// Gets patch rect
        /// </summary>
        public static bool GetPatchRects(Int32Rect selectionRect, Int32Point offset, bool isSource, Int32Rect imageBounds, out Int32Point srcRoiOffset, out Int32Point dstRoiOffset, out Int32Point selRoiOffset, out Int32Size roiSize)
        {
            int w = selectionRect.Width;
            int h = selectionRect.Height;
            Int32Point selOffset = new Int32Point(selectionRect.X, selectionRect.Y);
            // All three start at the selection's corner; the user's offset is then added to only
            // one side, the destination when isSource is true and the source otherwise.
            srcRoiOffset = dstRoiOffset = selRoiOffset = selOffset;
            if (isSource)
            {
                dstRoiOffset.Offset(offset.X, offset.Y);
            }
            else
            {
                srcRoiOffset.Offset(offset.X, offset.Y);
            }

            // The same image bounds are passed three times, so the selection, source and
            // destination areas are all clipped to the image.
            if (BoundsHelper.CheckBounds(ref srcRoiOffset, ref dstRoiOffset, ref selRoiOffset, ref w, ref h, imageBounds, imageBounds, imageBounds))
            {
                roiSize = new Int32Size(w, h);
                return true;
            }

            // On failure the outputs are zeroed, because CheckBounds may already have changed them
            // partway.
            srcRoiOffset = dstRoiOffset = selRoiOffset = default(Int32Point);
            roiSize = default(Int32Size);
            return false;
        }

        /// <summary>
        /// Check bounds for single 
        /// </summary>
        public static bool CheckBounds(ref Int32Point srcPt, ref Int32Point dstPt, ref Int32Point bruPt, ref int width, ref int height, Int32Rect srcBounds, Int32Rect dstBounds, Int32Rect brushBounds)
        {
            // Integer copy of the double overload, with the same steps. A region that clips down
            // to exactly zero is rejected.
            srcPt.X = srcPt.X - srcBounds.X;                                                                    ////commpute offsets
            srcPt.Y = srcPt.Y - srcBounds.Y;
            dstPt.X = dstPt.X - dstBounds.X;
            dstPt.Y = dstPt.Y - dstBounds.Y;
            bruPt.X = bruPt.X - brushBounds.X;
            bruPt.Y = bruPt.Y - brushBounds.Y;
            int l = System.Math.Min(srcPt.X, System.Math.Min(dstPt.X, bruPt.X));                                ////is ok
            int t = System.Math.Min(srcPt.Y, System.Math.Min(dstPt.Y, bruPt.Y));
            if (l < 0)
            {
                srcPt.X = srcPt.X - l;                                                                          ////new pt = old + abs(l)
                dstPt.X = dstPt.X - l;
                bruPt.X = bruPt.X - l;
                width = width + l;                                                                                //// crop = old - abs(l)
            }

            if (t < 0)
            {
                srcPt.Y = srcPt.Y - t;                                                                          ////new pt = old + abs(t)
                dstPt.Y = dstPt.Y - t;
                bruPt.Y = bruPt.Y - t;
                height = height + t;                                                                          ////crop = old - abs(t)
            }

            if (width <= 0 || height <= 0)
            {
                return false;                                                                                   ////nothing to do
            }

            int r = System.Math.Max(bruPt.X - brushBounds.Width, System.Math.Max(dstPt.X - dstBounds.Width, srcPt.X - srcBounds.Width)) + width;   ////first condition = d or s, second = bh or dh, third = height
            int bo = System.Math.Max(bruPt.Y - brushBounds.Height, System.Math.Max(dstPt.Y - dstBounds.Height, srcPt.Y - srcBounds.Height)) + height;

            if (r > 0)
            {
                width = width - r;
            }

            if (bo > 0)
            {
                height = height - bo;
            }

            if (width <= 0 || height <= 0)
            {
                return false;                                                                                   ////nothing to do
            }

            srcPt.X = srcPt.X + srcBounds.X;                                                                    ////commpute offsets
            srcPt.Y = srcPt.Y + srcBounds.Y;
            dstPt.X = dstPt.X + dstBounds.X;
            dstPt.Y = dstPt.Y + dstBounds.Y;
            bruPt.X = bruPt.X + brushBounds.X;
            bruPt.Y = bruPt.Y + brushBounds.Y;
            return true;
        }

        /// <summary>
        /// Get clone data for a single point and its offset (start point = brush point - offset and end point = brush point)
        /// </summary>
        /// <param name="startRect">[in / out] start rect (depends roi size)</param>
        /// <param name="endRect">[in / out] end rect (depends roi size)</param>
        /// <param name="imageBounds">image bounds</param>
        /// <param name="brushOffset">[out] Offset between start rect and brush rect</param>
        /// <returns>true if roi is generated, output points and is generated</returns>
        public static bool GetCloneData(ref Int32Rect startRect, ref Int32Rect endRect, Int32Rect imageBounds, out Int32Point brushOffset)
        {
            // Source and destination have to be the same size, since one width and height is
            // clipped for both.
            if (startRect.Width != endRect.Width || startRect.Height != endRect.Height)
            {
                brushOffset = default(Int32Point);
                return (false);
            }

            Int32Point srcPt = startRect.TopLeft();
            Int32Point dstPt = endRect.TopLeft();
            Int32Point bruPt = new Int32Point(0, 0);
            int width = startRect.Width;
            int height = startRect.Height;
            // The brush is a rect of the full size at the origin, so bruPt comes back as how far
            // into the brush the clip moved the corner.
            if (BoundsHelper.CheckBounds(ref srcPt, ref dstPt, ref bruPt, ref width, ref height, imageBounds, imageBounds, new Int32Rect(0, 0, width, height)))
            {
                startRect = new Int32Rect(srcPt.X, srcPt.Y, width, height);
                endRect = new Int32Rect(dstPt.X, dstPt.Y, width, height);
                brushOffset = bruPt;
                return (true);
            }

            brushOffset = default(Int32Point);
            return (false);
        }

        /// <summary>
        /// Get draw data for a single rect
        /// </summary>
        /// <param name="startRect">[in / out] start rect (depends roi size)</param>
        /// <param name="imageBounds">image bounds</param>
        /// <param name="brushOffset">[out] Offset between start rect and brush rect</param>
        /// <returns>true if roi is generated, output points and is generated</returns>
        public static bool GetDrawData(ref Int32Rect startRect, Int32Rect imageBounds, out Int32Point brushOffset)
        {
            Int32Point srcPt = startRect.TopLeft();
            // Source and destination are the same point, which clips a single rect while still
            // reporting the brush offset.
            Int32Point dstPt = srcPt;
            Int32Point bruPt = new Int32Point(0, 0);
            int width = startRect.Width;
            int height = startRect.Height;
            if (BoundsHelper.CheckBounds(ref srcPt, ref dstPt, ref bruPt, ref width, ref height, imageBounds, imageBounds, new Int32Rect(0, 0, width, height)))
            {
                startRect = new Int32Rect(srcPt.X, srcPt.Y, width, height);
                brushOffset = bruPt;
                return (true);
            }

            brushOffset = default(Int32Point);
            return (false);
        }

        /// <summary>
        /// Gets the brush offset from the brush image and brush point in tile config. This is used when the center of brush comes after a tile
        /// </summary>
        /// <param name="endRect">end rect which contains the brush point</param>
        /// <param name="imageBounds">image bounds</param>
        /// <param name="offset">[out] offset of the brush point</param>
        /// <returns>true if ok, return brush offset</returns>
        public static bool GetCloneDataInTile(ref Int32Rect endRect, Int32Rect imageBounds, out Int32Point offset)
        {
            Int32Point dstPt = endRect.TopLeft(); ////offset for roi in brush image
            Int32Point orgPt = endRect.TopLeft();
            Int32Point bruPt = new Int32Point(0, 0);

            int width = endRect.Width;
            int height = endRect.Height;
            // dstPt and orgPt start equal and are clipped the same way; only orgPt is used to
            // rebuild the rect.
            if (BoundsHelper.CheckBounds(ref dstPt, ref orgPt, ref bruPt, ref width, ref height, imageBounds, imageBounds, new Int32Rect(0, 0, width, height)))
            {
                endRect = new Int32Rect(orgPt.X, orgPt.Y, width, height);
                offset = bruPt;
                return (true);
            }

            offset = default(Int32Point);  ////nothing to do
            return (false);
        }

        /// <summary>
        /// Get clone data for a single point and its offset (start point = brush point - offset and end point = brush point)
        /// </summary>
        /// <param name="startRect">[in / out] start rect (depends roi size)</param>
        /// <param name="endRect">[in / out] end rect (depends roi size)</param>
        /// <param name="imageBounds">image bounds</param>
        /// <param name="brushOffset">[out] Offset between start rect and brush rect</param>
        /// <returns>true if roi is generated, output points and is generated</returns>
        public static bool GetCloneData(ref Rect startRect, ref Rect endRect, Rect imageBounds, out Point brushOffset)
        {
            if (startRect.Width != endRect.Width || startRect.Height != endRect.Height)
            {
                brushOffset = default(Point);
                return (false);
            }

            Point srcPt = startRect.TopLeft;
            Point dstPt = endRect.TopLeft;
            Point bruPt = new Point(0, 0);
            double width = startRect.Width;
            // The height is taken from endRect; both heights were checked equal above.
            double height = endRect.Height;
            if (BoundsHelper.CheckBounds(ref srcPt, ref dstPt, ref bruPt, ref width, ref height, imageBounds, imageBounds, new Rect(0, 0, width, height)))
            {
                startRect = new Rect(srcPt.X, srcPt.Y, width, height);
                endRect = new Rect(dstPt.X, dstPt.Y, width, height);
                brushOffset = bruPt;
                return (true);
            }

            brushOffset = default(Point);
            return (false);
        }
    }
}
