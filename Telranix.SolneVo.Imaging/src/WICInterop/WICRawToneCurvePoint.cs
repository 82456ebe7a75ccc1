/*
 * One tone-curve mapping from an Input value to an Output value, both doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public struct WICRawToneCurvePoint
    {
        public double Input;
        public double Output;
    }
}
