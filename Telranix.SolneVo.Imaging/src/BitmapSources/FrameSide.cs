namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// One side of a frame as a frame description file gives it: a horizontal strip image
    /// (the top side as drawn), its size in pixels, and how much of its height, from the outer
    /// edge, is opaque. The opaque part goes outside the picture; the rest overlaps it.
    /// </summary>
    public class FrameSide
    {
        public string ImagePath { get; set; }

        /// <summary>
        /// Length of the strip, along the edge it borders.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Thickness of the strip.
        /// </summary>
        public int Height { get; set; }

        public int OpaqueWidth { get; set; }
    }
}
