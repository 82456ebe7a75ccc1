/*
 * cPoints gives the point count, and aPoints holds the points as a managed array.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public struct WICRawToneCurve
    {
        public uint cPoints;
        public WICRawToneCurvePoint[] aPoints;
    }
}
