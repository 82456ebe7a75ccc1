/*
 * Keeps ModifiedImage equal to the latest picture shown in the navigator. It starts from the image
 * currently held in artboard storage, or null if there is none. After that it takes the bitmap
 * from each BitmapEvent and the secondary image from each BitmapSetEvent. Both subscriptions run
 * on the UI thread, so the property change is raised there.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Mvvm;
using RemoveBgViewModels;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;

public class ImageNavigatorViewModel : BindableBase
{
    private BitmapSource _modifiedImage;

    public ImageNavigatorViewModel(IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage)
    {
        eventAggregator.GetEvent<BitmapSetEvent>().Subscribe(OnFilteredImageChanged, ThreadOption.UIThread);
        eventAggregator.GetEvent<BitmapEvent>().Subscribe(OnPrimaryImageChanged, ThreadOption.UIThread);
        ModifiedImage = artBoardImageStorage.Get()?.Source;
    }

    private void OnPrimaryImageChanged(BitmapPayload payload)
    {
        ModifiedImage = payload.GetBitmap();
    }

    private void OnFilteredImageChanged(BitmapSetPayload payload)
    {
        ModifiedImage = payload.GetSecondary();
    }

    public BitmapSource ModifiedImage
    {
        get => _modifiedImage;
        set => SetProperty(ref _modifiedImage, value);
    }
}
