/*
 * Chains onto a source bitmap, keeps the given mask as _alpha, and reports Bgra32 output so the
 * result carries an alpha channel.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public class CuttedOutBitmap : Telranix.SolneVo.Imaging.ChainedBitmap
{
    private BitmapSource _alpha;

    public CuttedOutBitmap(BitmapSource source, BitmapSource mask)
        : base(source)
    {
        _alpha = mask;
    }

    public override PixelFormat Format => PixelFormats.Bgra32;
}
