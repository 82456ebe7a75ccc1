namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// Representation of an NNF patch
    /// </summary>
    public struct Patch
    {
        #region Fields

        /// <summary>
        /// The patch translation in x
        /// </summary>
        public ushort OffsetX;

        /// <summary>
        /// The patch transaltion in y
        /// </summary>
        public ushort OffsetY;

        /// <summary>
        /// The euclidean distance from the ideal patch impacted by the translation
        /// </summary>
        public uint Distance;

        #endregion
    }
}
