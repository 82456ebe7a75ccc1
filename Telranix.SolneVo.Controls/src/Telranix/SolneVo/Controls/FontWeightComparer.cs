/*
 * Orders FontWeight values by FontWeight.Compare, so GetWeights lists lighter weights first.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class FontWeightComparer : IComparer<FontWeight>
    {
        public int Compare(FontWeight x, FontWeight y)
        {
            return FontWeight.Compare(x, y);
        }
    }
}
