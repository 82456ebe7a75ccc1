/*
 * Treats two FamilyTypeface values as equal when stretch and weight match, whatever their style,
 * and hashes those same two values so equal items share a hash.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FamilyTypefaceComparer : IEqualityComparer<FamilyTypeface>
    {
        public bool Equals(FamilyTypeface x, FamilyTypeface y)
        {
            return object.Equals(x.Stretch, y.Stretch) && object.Equals(x.Weight, y.Weight);
        }

        public int GetHashCode(FamilyTypeface obj)
        {
            return obj.Stretch.GetHashCode() ^ obj.Weight.GetHashCode();
        }
    }
}
