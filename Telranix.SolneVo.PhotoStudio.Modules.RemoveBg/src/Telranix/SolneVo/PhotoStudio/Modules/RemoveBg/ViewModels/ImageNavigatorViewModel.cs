using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Mvvm;
using RemoveBgViewModels;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;

/// <summary>
/// Shows the latest edited image; both events and the stored artboard image write the same
/// property, so whichever arrives last wins.
/// </summary>
public class ImageNavigatorViewModel : BindableBase
{
    private BitmapSource _modifiedImage;

    public ImageNavigatorViewModel(IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage)
    {
        eventAggregator.GetEvent<BitmapSetEvent>().Subscribe(ToggleFocusLost, ThreadOption.UIThread);
        eventAggregator.GetEvent<BitmapEvent>().Subscribe(ToggleImageCloseHoverEnded, ThreadOption.UIThread);
        // Null when the artboard storage holds nothing yet.
        ModifiedImage = artBoardImageStorage.Get()?.Source;
    }

    private void ToggleImageCloseHoverEnded(BitmapPayload p)
    {
        ModifiedImage = p.GetBitmap();
    }

    private void ToggleFocusLost(BitmapSetPayload p)
    {
        ModifiedImage = p.GetSecondary();
    }

    public BitmapSource ModifiedImage
    {
        get => _modifiedImage;
        set => SetProperty(ref _modifiedImage, value);
    }
}
