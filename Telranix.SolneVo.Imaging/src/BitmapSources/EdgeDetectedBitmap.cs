/*
 * A ChainedBitmap subclass with no state of its own; it only adds Clone and CloneCurrentValue
 * overloads that return this type by casting the base result.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class EdgeDetectedBitmap : ChainedBitmap
    {
        protected EdgeDetectedBitmap() { }

        public EdgeDetectedBitmap(BitmapSource source)
            : base(source)
        {

        }

        new public EdgeDetectedBitmap Clone()
        {
            return (EdgeDetectedBitmap)base.Clone();
        }

        new public EdgeDetectedBitmap CloneCurrentValue()
        {
            return (EdgeDetectedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var sourceColorImageBitmap = (EdgeDetectedBitmap)sourceBitmap;
        }
    }
}
