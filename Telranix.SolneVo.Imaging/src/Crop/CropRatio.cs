/*
 * Base crop ratio that imposes no constraint: Constrain returns the size unchanged, Swap does
 * nothing, and the name comes from the string table.
 */
using System.Windows;
using Telranix.SolneVo.Imaging.Properties;

namespace Telranix.SolneVo.Imaging.Crop
{
    public class CropRatio
    {
        public virtual string Name => StringTable.CropRatio_Unconstrained;
        public virtual bool IsUnconstrained => true;

        public virtual Size Constrain(Size size, bool canChangeSide) { return size; }
        public virtual void Swap(bool? portrait = false) { }
    }
}
