namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Intel IPP alpha composition operations (ipptypes.h). OVER is the short name some callers use.
/// </summary>
public enum IppiAlphaType
{
    ippAlphaOver,
    ippAlphaIn,
    ippAlphaOut,
    ippAlphaATop,
    ippAlphaXor,
    ippAlphaPlus,
    ippAlphaOverPremul,
    ippAlphaInPremul,
    ippAlphaOutPremul,
    ippAlphaATopPremul,
    ippAlphaXorPremul,
    ippAlphaPlusPremul,

    OVER = ippAlphaOver,
}
