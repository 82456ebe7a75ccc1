using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Base for image operators: progress events, a precomputed multiply table and mask-driven
    /// blending.
    /// </summary>
    public abstract class OperatorBase
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        protected readonly byte[] Blend;
        public OperatorBase()
        {
            // Blend[b + (a << 8)] holds round(a * b / 255). For example, a = 128 and b = 255 give
            // 128, and any a = 0 gives 0.
            Blend = new byte[256 * 256];
            for (var a = 0; a < 256; a++)
            {
                for (var b = 0; b < 256; b++)
                {
                    Blend[b + (a << 8)] =
                        (byte)Math.Round((b * a) / 255d);
                }
            }
        }
        public byte DoBlend(byte a, byte b, byte mask)
        {
            // This is a linear mix: mask 0 keeps a and mask 255 gives b. For example, a = 100, b =
            // 200 and mask = 128 give 150. The result stays within 0..255.
            return (byte)Math.Round(a + ((b - a) * (mask / 255d)));
        }
        protected void RaiseProgressChanged(int percentComplete)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((int)percentComplete));
        }
        public abstract void FilterInPlace(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask);
        public SourceData GetFiltredImage(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            // The filter runs on the object returned by Clone, not on sourceData itself.
            SourceData filtredPixelData = sourceData.Clone();
            FilterInPlace(filtredPixelData, regionOfInterest, binaryMask);
            return filtredPixelData;
        }
        public abstract void FilterInPlace(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, AdjustmentsMask binaryMask);
        public SourceData GetFiltredImage(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            SourceData filtredPixelData = sourceData.Clone();
            FilterInPlace(filtredPixelData, regionOfInterest, binaryMask);
            return filtredPixelData;
        }
    }
}
