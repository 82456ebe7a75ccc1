/*
 * Mutable value type holding 16-bit X and Y coordinates and a 32-bit integer D.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public struct NearestMatch
    {
        public short X;

        public short Y;

        public int D;
    }
}
