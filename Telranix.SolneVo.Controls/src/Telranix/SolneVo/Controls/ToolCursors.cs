/*
 * Supplies WPF mouse cursors for drawing tools. Named cursors are embedded resources: each static
 * property calls LoadCursor, which finds the resource by a lower-cased name suffix and copies it
 * into a unique temporary file made by TempFileName. It then builds a Cursor from that file,
 * stores it in a shared static cache and deletes the file. GetRotation snaps an angle or vector to
 * one of 16 directions and loads the matching rotation cursor, while GetSize maps a direction onto
 * the built-in two-headed resize cursors. CreateCursor instead paints a square swatch and wraps it
 * as PNG data inside an in-memory CUR image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Controls
{
    public class ToolCursors
    {
        /// <summary>
        /// Keyed by the lower-cased id passed to LoadCursor and holds each Cursor created so far
        /// for the life of the process. A load that fails with an IOException returns null and adds
        /// nothing, so a later call tries again.
        /// </summary>
        private static readonly Dictionary<string, Cursor> InternalCache = new Dictionary<string, Cursor>();

        /// <summary>
        /// Read once when the type is initialized; LoadCursor searches this array on every cache
        /// miss instead of asking the assembly again.
        /// </summary>
        private static readonly string[] ManifestNames = typeof (ToolCursors).Assembly.GetManifestResourceNames();

        /// <summary>
        /// Every property below goes through LoadCursor. The first read extracts and caches the
        /// cursor, later reads return that same instance, and a read can return null if extraction
        /// hits an IOException.
        /// </summary>
        public static Cursor CreateText
        {
            get { return LoadCursor("cursors.text.cur"); }
        }

        public static Cursor Bucket
        {
            get { return LoadCursor("cursors.bucket.cur"); }
        }

        public static Cursor BucketFilled
        {
            get { return LoadCursor("cursors.bucket_filled.cur"); }
        }

        public static Cursor Pen
        {
            get { return LoadCursor("cursors.pen.cur"); }
        }

        public static Cursor PenNew
        {
            get { return LoadCursor("cursors.pen_start.cur"); }
        }

        public static Cursor PenPlus
        {
            get { return LoadCursor("cursors.pen_insert.cur"); }
        }

        public static Cursor Pickup
        {
            get { return LoadCursor("cursors.pickup.cur"); }
        }

        public static Cursor Clipart
        {
            get { return LoadCursor("cursors.clipart.cur"); }
        }

        public static Cursor CuttedOutObject
        {
            get { return LoadCursor("cursors.cuttedoutobject.cur"); }
        }

        public static Cursor GradientLinear
        {
            get { return LoadCursor("cursors.gradient_linear.cur"); }
        }

        public static Cursor GradientRadial
        {
            get { return LoadCursor("cursors.gradient_radial.cur"); }
        }

        public static Cursor Gradient
        {
            get { return LoadCursor("cursors.blur.cur"); }
        }

        public static Cursor Measure
        {
            get { return LoadCursor("cursors.measure.cur"); }
        }

        public static Cursor PenLink
        {
            get { return LoadCursor("cursors.pen_join.cur"); }
        }

        public static Cursor PenTrace
        {
            get { return LoadCursor("cursors.pen_continue.cur"); }
        }

        public static Cursor PenArrow
        {
            get { return LoadCursor("cursors.pen_arrow.cur"); }
        }

        public static Cursor PenDelete
        {
            get { return LoadCursor("cursors.pen_remove.cur"); }
        }

        public static Cursor PenClose
        {
            get { return LoadCursor("cursors.pen_close.cur"); }
        }

        public static Cursor PenCross
        {
            get { return LoadCursor("cursors.pen_cross.cur"); }
        }

        public static Cursor Crosshair
        {
            get { return LoadCursor("cursors.crosshair23.cur"); }
        }

        public static Cursor Cross
        {
            get { return LoadCursor("cursors.cross.cur"); }
        }

        public static Cursor Poly
        {
            get { return LoadCursor("cursors.poly.cur"); }
        }

        public static Cursor PolyUnion
        {
            get { return LoadCursor("cursors.poly_union.cur"); }
        }

        public static Cursor PolyExclude
        {
            get { return LoadCursor("cursors.poly_exclude.cur"); }
        }

        public static Cursor PolyIntersect
        {
            get { return LoadCursor("cursors.poly_intersect.cur"); }
        }

        public static Cursor PolyClose
        {
            get { return LoadCursor("cursors.poly_close.cur"); }
        }

        public static Cursor Rect
        {
            get { return LoadCursor("cursors.rect.cur"); }
        }

        public static Cursor RectUnion
        {
            get { return LoadCursor("cursors.rect_union.cur"); }
        }

        public static Cursor RectExclude
        {
            get { return LoadCursor("cursors.rect_exclude.cur"); }
        }

        public static Cursor RectIntersect
        {
            get { return LoadCursor("cursors.rect_intersect.cur"); }
        }

        public static Cursor Eye
        {
            get { return LoadCursor("cursors.eye.cur"); }
        }

        public static Cursor Ellipse
        {
            get { return LoadCursor("cursors.ellipse.cur"); }
        }

        public static Cursor EllipseUnion
        {
            get { return LoadCursor("cursors.ellipse_union.cur"); }
        }

        public static Cursor EllipseExclude
        {
            get { return LoadCursor("cursors.ellipse_exclude.cur"); }
        }

        public static Cursor EllipseIntersect
        {
            get { return LoadCursor("cursors.ellipse_intersect.cur"); }
        }

        public static Cursor Freehand
        {
            get { return LoadCursor("cursors.lasso.cur"); }
        }

        public static Cursor FreehandUnion
        {
            get { return LoadCursor("cursors.lasso_union.cur"); }
        }

        public static Cursor FreehandExclude
        {
            get { return LoadCursor("cursors.lasso_exclude.cur"); }
        }

        public static Cursor FreehandIntersect
        {
            get { return LoadCursor("cursors.lasso_intersect.cur"); }
        }

        public static Cursor Crop
        {
            get { return LoadCursor("cursors.crop.cur"); }
        }

        public static Cursor Grab
        {
            get { return LoadCursor("cursors.hand_opened.cur"); }
        }

        public static Cursor Grabbing
        {
            get { return LoadCursor("cursors.hand_closed.cur"); }
        }

        /// <summary>
        /// The id's extension is passed to TempFileName, so this animated cursor is written to a
        /// temporary file ending in .ani rather than .cur.
        /// </summary>
        public static Cursor Gear
        {
            get { return LoadCursor("cursors.gear.ani"); }
        }

        public static Cursor HandClick
        {
            get { return LoadCursor("cursors.hand_click.cur"); }
        }

        public static Cursor HandClickUnion
        {
            get { return LoadCursor("cursors.hand_click_union.cur"); }
        }

        public static Cursor Level
        {
            get { return LoadCursor("cursors.level.cur"); }
        }

        /// <summary>
        /// Find Nearest vector between input vector and list of <paramref name="slices"/> directions
        /// </summary>
        /// <param name="ivector">input vector</param>
        /// <param name="slices">number of <paramref name="slices"/> (circle is divided by <paramref name="slices"/> sectors)</param>
        /// <param name="index">nearest slice</param>
        /// <returns>Nearest vector</returns>
        private static Vector GetNearestVector(Vector ivector, int slices, out int index)
        {
            // Starting at zero means only directions within 90 degrees of the input, with a
            // positive dot product, can win. A zero vector, or one with NaN components, leaves
            // index at -1 and result unchanged.
            var maxdot = 0d;         //Max dot product (will be used for output vector)
            var result = ivector;

            index = -1;
            //We find the nearest direction for input vector comparing it with
            //all <paramref name="slices"/> directions using dot product
            //The greatest dot product is better.
            for (var i = 0; i < slices; i++)
            {
                // This is in radians: with 16 slices the step is pi/8 (22.5 degrees), so i = 4
                // gives pi/2.
                var degree = 2 * Math.PI * i / slices; //abstract degree

                var normal = new Vector(Math.Cos(degree), Math.Sin(degree)); //Find normal vector for current slice
                // Vector times Vector in WPF is the dot product. Because normal has unit length,
                // this equals the length of ivector's projection onto the slice direction. The
                // strict comparison below means an exact tie keeps the lower index.
                var dot = ivector * normal;
                //Check if dot product is better than previous
                if (dot > maxdot)
                {
                    maxdot = dot;
                    // The returned vector is the projection onto the winning direction, not the
                    // unit direction itself. GetRotation only uses the index.
                    result = normal*dot; //set nearest vector for slice
                    index = i;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the rotating cursor from the angle specified in degrees.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <returns>Cursor to be used for mouse pointer</returns>
        public static Cursor GetRotation(double angle)
        {
            //Initialize transform matrix with identity
            var m = Matrix.Identity;

            //Rotate vector according to angle
            m.Rotate(angle);

            //Compute new vector after rotation and return cursor
            return GetRotation(m.Transform(new Vector(1, 0)));
        }

        /// <summary>
        /// Gets the rotating cursor corresponding to the direction vector.
        /// </summary>
        /// <param name="direction">The direction.</param>
        /// <returns>Cursor to be used for mouse pointer</returns>
        public static Cursor GetRotation(Vector direction)
        {
            int index;
            // Sixteen slices of 22.5 degrees each. When called from GetRotation(double), direction
            // is (cos a, sin a) because the vector (1,0) is rotated by a degrees. An angle of 90
            // therefore arrives as (0,1), which points down in WPF's y-down space, and selects
            // index 4.
            GetNearestVector(direction, 16, out index);

            if (index != -1) //If index was successfully found
            {
                // Flooring drops the half degree from odd slices: index 4 gives 90, 1 gives 22.5
                // and becomes 22, and 3 gives 67.5 and becomes 67. The resource names looked up
                // therefore run rotation_0, rotation_22, rotation_45, rotation_67 and so on up to
                // rotation_337.
                var degree = (int) (Math.Floor(index*22.5)); //Compute degree for <paramref name="direction"/>

                //Now we should return cursor with name which contains degree to be seen which mouse pointer is used
                //e.g. 90 degree name is "rotation_90.cur" 
                return LoadCursor("cursors.rotation_" + degree + ".cur");
            }
            // Reached for a zero-length or NaN direction, because then no slice has a positive dot
            // product.
            return null; //If index was not found - return null
        }

        public static Cursor GetSize(double angle)
        {
            // C# % keeps the sign of the dividend, so -400 gives (-40) % 360 = -40, and the loop
            // below adds 360 to give 320. After this the angle lies in [0, 360), so the negative
            // lower bound in the first test never matters.
            angle = (angle + 360) % 360;
            while (angle < 0) angle += 360;

            // Test from smallest to biggest

            const double halfSector = 22.5;

            // Each test covers a 45-degree sector centred on a multiple of 45, with 0 meaning up.
            // Opposite sectors share a cursor because the resize arrows are two-headed. For
            // example, 100 falls in [67.5, 112.5) and gets SizeWE.
            if (angle >= -halfSector && angle < halfSector) return Cursors.SizeNS;
            if (angle >= halfSector && angle < 3*halfSector) return Cursors.SizeNESW;
            if (angle >= 3*halfSector && angle < 5*halfSector) return Cursors.SizeWE;
            if (angle >= 5*halfSector && angle < 7*halfSector) return Cursors.SizeNWSE;
            if (angle >= 7*halfSector && angle < 9*halfSector) return Cursors.SizeNS;
            if (angle >= 9*halfSector && angle < 11*halfSector) return Cursors.SizeNESW;
            if (angle >= 11*halfSector && angle < 13*halfSector) return Cursors.SizeWE;
            if (angle >= 13*halfSector && angle < 15*halfSector) return Cursors.SizeNWSE;

            // Covers [337.5, 360), the upper half of the sector around 0, which is again vertical.
            return Cursors.SizeNS;
        }

        public static Cursor GetSize(Vector direction)
        {
            // AngleBetween gives signed degrees measured from (0,-1), which points up on screen.
            // For example, (1,0) gives 90 and SizeWE, while (-1,-1) gives -45, which is normalized
            // to 315 and gives SizeNWSE.
            return GetSize(Vector.AngleBetween(new Vector(0, -1), direction));
        }

        /// <summary>
        /// Returns a path in the temp directory whose file already exists and is empty. LoadCursor
        /// depends on this, because it reopens the path with FileMode.Open, which requires the file
        /// to exist.
        /// </summary>
        private static string TempFileName(string extension)
        {
            string path;

            var tries = 0;
            while (true)
            {
                var name = Path.GetRandomFileName();
                // The random name's extension is replaced with the caller's, so the file keeps the
                // resource's .cur or .ani suffix.
                name = Path.ChangeExtension(name, extension);

                path = Path.GetTempPath();
                name = Path.Combine(path, name);

                try
                {
                    // Creates the temp directory if it is missing, and does nothing if it already
                    // exists.
                    Directory.CreateDirectory(path);
                    // CreateNew throws an IOException when the name is already taken, which sends
                    // the loop round for a fresh random name.
                    using (new FileStream(name, FileMode.CreateNew))
                    {
                        // so we know it's unique, everybody knows it's unique      
                    }
                    return name;
                }
                catch (IOException ioex)
                {
                    // The tenth IOException from any step, directory creation included, is wrapped
                    // and thrown. LoadCursor catches it as an IOException and returns null.
                    if (++tries == 10)
                        throw new IOException("No unique temporary file name is available -- " + ioex.Message, ioex);
                }
            }
        }

        internal static Cursor LoadCursor(string id)
        {
            // Lower-casing makes both the cache key and the resource suffix match
            // case-insensitive.
            id = id.ToLowerInvariant();
            if (!InternalCache.TryGetValue(id, out var ret))
            {
                try
                {
                    var fileName = TempFileName(Path.GetExtension(id));

                    // Takes the first manifest name ending in the id. If none matches, First
                    // throws InvalidOperationException, which the outer catch wraps in an
                    // IOException and rethrows rather than returning null.
                    string manifestName = ManifestNames.First(n => n.ToLowerInvariant().EndsWith(id));

                    using (var s = typeof (ToolCursors).Assembly.GetManifestResourceStream(manifestName))
                    using (var r = new BinaryReader(s))
                    {
                        using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
                        {
                            const int chunk = 4096;

                            // The loop writes full 4096-byte chunks until a read returns fewer
                            // bytes, then writes that remainder. A 10000-byte resource is written
                            // as 4096, 4096, then 1808 bytes. An empty resource ends with a
                            // zero-length write.
                            var bytes = r.ReadBytes(chunk);
                            var writed = bytes.Length;
                            while (writed >= chunk)
                            {
                                fs.Write(bytes, 0, chunk);
                                writed = r.Read(bytes, 0, chunk);
                            }

                            fs.Write(bytes, 0, writed);
                        }
                    }

                    // Builds the cursor from the file with DPI scaling enabled. It is cached
                    // before the delete, so a failed delete cannot stop it from being reused.
                    ret = new Cursor(fileName, true);
                    InternalCache.Add(id, ret);

                    try
                    {
                        // Any failure here is ignored; the cursor is already loaded and cached.
                        File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                        //nothing can done: OS will cleanup
                    }
                }
                catch (IOException ioe)
                {
                    // Disk-full or any other IOException, including TempFileName giving up, makes
                    // the caller get null.
                    ReportCursorException(ioe);
                    return null;
                }
                catch (Exception e)
                {
                    throw new IOException("LoadCursorException", e);
                }
            }

            return ret;
        }

        private static bool ReportCursorException(Exception e)
        {
            // Returns true only when HResult is one of the two disk-full codes, and false for
            // every other error.
            return e.HResult == unchecked((int) 0x80070027) //ERROR_HANDLE_DISK_FULL
                   || e.HResult == unchecked((int) 0x80070070); //ERROR_DISK_FULL
        }

        /// <summary>
        /// Produces a brushSize-square cursor filled with the brush and outlined with a 1-pixel
        /// black pen, with the hotspot at its centre. The size is clamped to 1..256 first.
        /// </summary>
        public static Cursor CreateCursor(int brushSize, SolidColorBrush brush, System.Windows.Media.Pen pen)
        {
            // Paint a Cursor
            brushSize = Math.Max(1, Math.Min(brushSize, 256));

            // Create a DrawingVisual to Render the Cursor
            var dv = new DrawingVisual();

            // Open the DrawingVisual for drawing
            using (var dc = dv.RenderOpen())
            {
                // Draw the background first
                dc.DrawRectangle(brush, new System.Windows.Media.Pen(Brushes.Black, 1), new Rect(0, 0, brushSize, brushSize));
                // Drawing must be finished before the visual is rendered into the bitmap below.
                dc.Close(); // Close the DrawingContext
            }

            // Create a bitmap and draw the DrawingVisual on it
            var rtb = new RenderTargetBitmap(brushSize, brushSize, 96, 96, PixelFormats.Pbgra32);
            // At 96 dpi one bitmap pixel equals one device-independent unit, so the rendered image
            // is exactly brushSize by brushSize pixels.
            rtb.Render(dv); // Render the DrawingVisual

            // Create an encoder and save the RenderTargetBitmap to a memory stream
            using (var memory = new MemoryStream())
            {
                // The PNG-encoded bytes become the image data of the single CUR entry.
                var enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(rtb));
                enc.Save(memory);
                var bits = memory.ToArray();
                var nrBytes = bits.GetLength(0);

                // Write the cur file to a MemoryStream
                using (var mStream = new MemoryStream())
                {
                    // The first six bytes form the CUR header: a reserved zero, type 2 for a
                    // cursor, and an image count of 1.
                    mStream.Write(BitConverter.GetBytes((Int16) 0), 0, 2); // 0: reserved
                    mStream.Write(BitConverter.GetBytes((Int16) 2), 0, 2); // 2: .CUR file
                    mStream.Write(BitConverter.GetBytes((Int16) 1), 0, 2);
                        // 1: number of images (not well documented, but it has to be one)

                    if (brushSize == 256)
                    {
                        // Width and height are single bytes in the directory entry, so 256 is
                        // written as 0. Because of the clamp, the else branch always fits in a
                        // byte.
                        mStream.WriteByte(0);
                        mStream.WriteByte(0);
                    }
                    else
                    {
                        mStream.WriteByte((byte) brushSize);
                        mStream.WriteByte((byte) brushSize);
                    }

                    // Colour count and reserved byte, both 0.
                    mStream.WriteByte(0);
                    mStream.WriteByte(0);
                    // In a CUR entry these two fields hold the hotspot. Using brushSize/2 centres
                    // it, so a size of 31 gives 15.
                    mStream.Write(BitConverter.GetBytes((Int16) (brushSize/2)), 0, 2); // hotspot x
                    mStream.Write(BitConverter.GetBytes((Int16) (brushSize/2)), 0, 2); // hotspot y

                    // Length of the PNG data that follows.
                    mStream.Write(BitConverter.GetBytes((int) nrBytes), 0, 4); // bytes in resource

                    // 22 is the 6-byte header plus one 16-byte directory entry, so the PNG data
                    // begins right after the entry.
                    mStream.Write(BitConverter.GetBytes(22), 0, 4); // 22: file offset

                    // Write the raw data to the cur file
                    mStream.Write(bits, 0, nrBytes);

                    // Rewinds the stream so the Cursor constructor reads from the header onward.
                    mStream.Seek(0, SeekOrigin.Begin);

                    Cursor cursorToProperty = new Cursor(mStream);
                    return cursorToProperty;
                }
            }
        }
    }
}
