/*
 * Photo entry for a sample image that inherits everything from PhotoItem.
 */
using OneFix.Helpers;

namespace OneFix.ViewModels
{
    public class SampleItem : PhotoItem
    {
        #region Constructors
        public SampleItem(string path)
            : base(path)
        {
        }
        #endregion
    }
}
