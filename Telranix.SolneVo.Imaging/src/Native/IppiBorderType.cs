namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Intel IPP border types (ipptypes.h). The InMem flags are or-ed onto a border type to let a
/// filter read real pixels outside the ROI on that side. Replicate/REPLICATE, Constant and
/// Transparent are the short names some callers use.
/// </summary>
public enum IppiBorderType
{
    ippBorderNone = 0,
    ippBorderRepl = 1,
    ippBorderWrap = 2,
    ippBorderMirror = 3,
    ippBorderMirrorR = 4,
    ippBorderDefault = 5,
    ippBorderConst = 6,
    ippBorderTransp = 7,

    ippBorderInMemTop = 0x0010,
    ippBorderInMemBottom = 0x0020,
    ippBorderInMemLeft = 0x0040,
    ippBorderInMemRight = 0x0080,
    ippBorderInMem = ippBorderInMemLeft | ippBorderInMemTop | ippBorderInMemRight | ippBorderInMemBottom,

    ippBorderFirstStageInMemTop = 0x0100,
    ippBorderFirstStageInMemBottom = 0x0200,
    ippBorderFirstStageInMemLeft = 0x0400,
    ippBorderFirstStageInMemRight = 0x0800,
    ippBorderFirstStageInMem = ippBorderFirstStageInMemLeft | ippBorderFirstStageInMemTop | ippBorderFirstStageInMemRight | ippBorderFirstStageInMemBottom,

    Replicate = ippBorderRepl,
    REPLICATE = ippBorderRepl,
    IppBorderRepl = ippBorderRepl,
    Constant = ippBorderConst,
    IppBorderConst = ippBorderConst,
    Transparent = ippBorderTransp,
}
