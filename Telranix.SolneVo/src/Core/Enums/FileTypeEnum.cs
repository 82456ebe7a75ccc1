/*
 * Image file kinds plus Other; RAW is 0 and so the default.
 */
namespace Telranix.SolneVo.Core.Enums
{
    public enum FileTypeEnum
    {
        RAW,
        JPEG,
        DNG,
        TIFF,
        PNG,
        Other
    }
}
