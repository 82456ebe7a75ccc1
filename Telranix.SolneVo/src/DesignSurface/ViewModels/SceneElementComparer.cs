/*
 * Orders scene elements by their position among siblings; null sorts before any element.
 */
using System.Collections.Generic;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class SceneElementComparer : IComparer<SceneElement>
{
    public int Compare(SceneElement? x, SceneElement? y)
    {
        if (x == null)
        {
            if (y == null)
            {
                return 0;
            }
            return -1;
        }
        if (y == null)
        {
            return 1;
        }

        if (x.ParentNode != null && x.ParentNode == y.ParentNode)
        {
            // Compares the two elements' indexes in the shared parent's Children: indexes 1 and 3
            // give -1.
            return x.ParentNode.Children.IndexOf(x).CompareTo(x.ParentNode.Children.IndexOf(y));
        }
        // Elements with different parents, or with no parent, compare as equal.
        return 0;
    }
}
