/*
 * Contract with a parameterless Randomize and a Minimize that receives a pass count.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public interface INearestNeighborField
    {
        void Randomize();

        void Minimize(int nnfPassCount);
    }
}
