using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// VignettingBitmap with its processing route given at construction. Only CodePath.SSE on a
    /// 128-bit format darkens the corners; any other route leaves the pixels as they are.
    /// </summary>
    public class VignettedBitmap : VignettingBitmap
    {
        protected VignettedBitmap()
        {
        }

        public VignettedBitmap(BitmapSource source, double amount, double midPoint, double feather, CodePath codePath)
            : base(source, amount, midPoint, feather)
        {
            CodePath = codePath;
        }
    }
}
