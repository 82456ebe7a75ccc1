/*
 * Mutable value type with unsigned 16-bit offsets and an unsigned 32-bit distance, none of them
 * negative.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public struct Patch
    {
        public ushort OffsetX;

        public ushort OffsetY;

        public uint Distance;
    }
}
