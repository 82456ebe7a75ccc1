/*
 * Holds one local adjustment: the mask semantic and the pixel region it covers.
 */
using System.Windows;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LocalAdjustment
    {
        public MaskSemantic Semantics { get; set; }
        public Int32Rect Region { get; set; }
    }
}
