namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// The type of canditate pixel
    /// </summary>
    public enum CanditateType
    {
        /// <summary>
        /// We simply don't care
        /// </summary>
        DontCare,

        /// <summary>
        /// The pixel is unmasked in a certain neighborhood
        /// </summary>
        CenterUnoccluded,

        /// <summary>
        /// The pixel is only between a certain airal of unmasked pixels
        /// </summary>
        FullyUnoccluded
    }
}
