namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// The inpaint color model
    /// </summary>
    public enum InpaintColorModel
    {
        /// <summary>
        /// Red, Green, Blue  color model
        /// </summary>
        RGB,

        /// <summary>
        /// Luma U V
        /// </summary>
        YUV,

        /// <summary>
        /// Luma chroma blue chroma red
        /// </summary>
        YCbCr,

        /// <summary>
        /// Hue lightness and staturation
        /// </summary>
        HLS,

        /// <summary>
        /// Hue saturation value
        /// </summary>
        HSV,

        /// <summary>
        /// Luma u v
        /// </summary>
        LUV,

        /// <summary>
        /// Lightness a b
        /// </summary>
        Lab
    }
}
