namespace Telranix.SolneVo
{
    /// <summary>
    /// Argument-check messages of the bitmap classes.
    /// </summary>
    internal static class Resources
    {
        internal const string ImageMustHaveAtLeast1Pixel = "The image must have at least one pixel.";
        internal const string StrideLessThanMinimalStride = "The value is less than the minimal value {0}.";
    }
}
