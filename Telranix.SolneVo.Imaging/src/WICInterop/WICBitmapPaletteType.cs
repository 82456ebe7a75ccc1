/*
 * Palette kinds with explicit values 0 to 12. Custom and median-cut come first, then fixed
 * black-and-white and halftone palettes of growing colour count, then fixed gray palettes of 4, 16
 * and 256 levels.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICBitmapPaletteType : uint
    {
        WICBitmapPaletteTypeCustom = 0x00000000,
        WICBitmapPaletteTypeMedianCut = 0x00000001,

        WICBitmapPaletteTypeFixedBW = 0x00000002,
        WICBitmapPaletteTypeFixedHalftone8 = 0x00000003,
        WICBitmapPaletteTypeFixedHalftone27 = 0x00000004,
        WICBitmapPaletteTypeFixedHalftone64 = 0x00000005,
        WICBitmapPaletteTypeFixedHalftone125 = 0x00000006,
        WICBitmapPaletteTypeFixedHalftone216 = 0x00000007,
        /// <summary>
        /// FixedWebPalette aliases FixedHalftone216 (value 7), so both names compare equal and name
        /// the same palette.
        /// </summary>
        WICBitmapPaletteTypeFixedWebPalette = WICBitmapPaletteTypeFixedHalftone216,

        WICBitmapPaletteTypeFixedHalftone252 = 0x00000008,
        WICBitmapPaletteTypeFixedHalftone256 = 0x00000009,

        WICBitmapPaletteTypeFixedGray4 = 0x0000000A,
        WICBitmapPaletteTypeFixedGray16 = 0x0000000B,
        WICBitmapPaletteTypeFixedGray256 = 0x0000000C
    }
}
