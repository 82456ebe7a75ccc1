/*
 * Chained bitmap that only records a float gamma for its source and adds typed Clone and
 * CloneCurrentValue wrappers; unlike GammaBitmap, it builds no lookup table.
 */
#nullable enable
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class GammaBitmapGPU : ChainedBitmap
    {
        float _gamma;

        protected GammaBitmapGPU()
        {
        }

        public GammaBitmapGPU(BitmapSource source, float gamma)
            : base(source)
        {
            _gamma = gamma;
        }

        new public GammaBitmapGPU Clone()
        {
            return (GammaBitmapGPU)base.Clone();
        }

        new public GammaBitmapGPU CloneCurrentValue()
        {
            return (GammaBitmapGPU)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            GammaBitmapGPU source = (GammaBitmapGPU)sourceBitmap;
            // The gamma is taken over after the base copy, so clones keep the same value.
            _gamma = source._gamma;
        }
    }
}
