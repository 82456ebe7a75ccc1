/*
 * History entry with a mask bitmap and settings, whose Settings is settable only within this
 * assembly.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class ImageSelectionHistoryItem : ImageHistoryItem
{
    public WriteableBitmap? Mask { get; set; }

    public ImageSettings? Settings { get; internal set; }
}
