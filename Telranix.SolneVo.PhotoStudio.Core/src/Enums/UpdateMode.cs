/*
 * Defines update modes as distinct bit values that can be OR-combined.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.Enums
{
    public enum UpdateMode
    {
        /// <summary>
        /// Zero sets no bit, so it is the default value.
        /// </summary>
        NotStartApp = 0x0,
        StartApp = 0x1,
        Force = 0x2,
        AutoUpdate = 0x4
    }
}
