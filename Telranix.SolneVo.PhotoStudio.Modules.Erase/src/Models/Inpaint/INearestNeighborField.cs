using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// Contract for specific NNF engines
    /// </summary>
    public interface INearestNeighborField
    {
        /// <summary>
        /// Random set the patch translation fields
        /// </summary>
        void Randomize();

        /// <summary>
        /// Minimize the node positions by performing the cycle
        /// </summary>
        void Minimize(int nnfPassCount);
    }
}
