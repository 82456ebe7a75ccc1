namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// How will the NNF engines initialize(randomize)
    /// </summary>
    public enum NnfRandomizeType
    {
        /// <summary>
        /// Auto randomize the nearest neighbor field 
        /// </summary>
        Auto,

        /// <summary>
        /// Retry algorithm to randomize the node
        /// </summary>
        Retry,

        /// <summary>
        /// Randomize from a list
        /// </summary>
        List
    }
}
