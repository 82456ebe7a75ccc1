using System;

namespace Telranix.SolneVo.Imaging.Primitives
{
    /// <summary>
    /// Data structure for image (u,v,l). Contains buffer pixels of image.
    /// </summary>
    public partial class BitmapData : DisposableObject
    {
        /// <summary>
        /// Holds pixel values
        /// </summary>
        public Float3[] Pixels;

        /// <summary>
        /// Stores image top left corner x-position relative to screen for all bitmaps
        /// </summary>
        public int X;

        /// <summary>
        /// Stores image top left corner y-position relative to screen for all bitmaps
        /// </summary>
        public int Y;

        /// <summary>
        /// Stores image width
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// Stores image height
        /// </summary>
        public readonly int Height;
        /// <summary>
        /// Border length
        /// </summary>
        public readonly int Border;
        /// <summary>
        /// Width to consider
        /// </summary>
        public readonly int Pitch;
        /// <summary>
        /// x = y = border
        /// </summary>
        public readonly int StartIndex;
        /// <summary>
        /// Wraps a pixel buffer of size width * height.
        /// </summary>
        /// <param name="pixels">pixel Buffer</param>
        /// <param name="width">Width of image</param>
        /// <param name="height">Height of image</param>
        public BitmapData(Float3[] pixels, int width, int height)
            : this(pixels, width, height, 0)
        {

        }

        /// <summary>
        /// Wraps a pixel buffer of size (width + 2 * border) * (height + 2 * border).
        /// </summary>
        /// <param name="pixels">pixel Buffer, not allocated in constructor</param>
        /// <param name="width">Width of image</param>
        /// <param name="height">Height of image</param>
        /// <param name="border">border length</param>
        private BitmapData(Float3[] pixels, int width, int height, int border)
        {
            Pixels = pixels;
            Width = width;
            Height = height;
            Border = border;
            // Each row carries Border padding cells on both sides, so the stored row length is
            // Width + 2 * Border.
            Pitch = Width + 2 * Border;
            // The first interior pixel sits Border rows down and Border columns in, so Border *
            // Pitch + Border; e.g. width 4, border 2 gives Pitch 8 and StartIndex 18.
            StartIndex = (Pitch + 1) * Border;
        }
        /// <summary>
        /// Disposes managed resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (null != Pixels)
            {
                // Dropping the reference leaves the array to the garbage collector; any later
                // indexer call fails with NullReferenceException.
                Pixels = null;
            }
        }

        /// <summary>
        /// Overrides the array access
        /// </summary>
        public Float3 this[int x, int y]
        {
            get
            {
                // Coordinates are relative to the interior, so x or y down to -Border still
                // reaches the padding around the image.
                var index = StartIndex + x + Pitch * y;
                // Any index outside the buffer returns the first stored element instead of
                // throwing, so out-of-range reads never fail.
                if (index < 0 || index >= Pixels.Length) { return Pixels[0]; }

                // The clamp repeats the earlier test and only ever sees in-range indexes here.
                return Pixels[(index < 0) ? 0 : (index >= Pixels.Length) ? Pixels.Length - 1 : index];
            }
            set
            {
                // The setter has no range check, so writing outside the buffer throws
                // IndexOutOfRangeException.
                Pixels[StartIndex + x + Pitch * y] = value;
            }
        }

        /// <summary>
        /// Overrides the [] operator
        /// </summary>
        public Float3 this[int index]
        {
            get
            {
                // The flat index counts interior pixels row by row, so it is split into x and y by
                // Width and then mapped into the padded layout; Width zero throws
                // DivideByZeroException.
                var xy = index / Width;   // y 
                var x = index % Width;     // x
                return Pixels[StartIndex + x + Pitch * xy];
            }
            set
            {
                var xy = index / Width;   // y 
                var x = index % Width;     // x
                Pixels[StartIndex + x + Pitch * xy] = value;
            }
        }

        /// <summary>
        /// get index in pixels
        /// </summary>
        public int GetIndex(int x, int y)
        {
            return StartIndex + x + Pitch * y;
        }
    }
}
