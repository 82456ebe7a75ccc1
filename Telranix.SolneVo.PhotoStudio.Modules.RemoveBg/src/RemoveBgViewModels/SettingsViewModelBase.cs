/*
 * Keeps a view model in step with the shared image settings. Settings-change and bitmap-pair
 * events, received on the UI thread, both end in the derived class's DataBind. The bitmap-pair
 * path binds only once the art board image has both a source and a mask. Edits go through
 * ModifySettings, which works on a cloned copy.
 */
using System;

using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

using CommunityToolkit.Mvvm.Input;

using Force.DeepCloner;

using Prism.Events;
using Prism.Mvvm;

namespace RemoveBgViewModels;
internal abstract partial class SettingsViewModelBase : BindableBase
{
    protected readonly IImageSettingsService imageSettingsService;
    private readonly IArtBoardImageStorage artBoardImageStorage;

    protected SettingsViewModelBase(IImageSettingsService settingsService, IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage)
    {
        imageSettingsService = settingsService;
        artBoardImageStorage = imageStorage;
        eventAggregator.GetEvent<ImageSettingsEvent>().Subscribe(OnSettingsChanged, ThreadOption.UIThread);
        eventAggregator.GetEvent<BitmapPairEvent>().Subscribe(OnBackgroundMaskCreated, ThreadOption.UIThread);
    }

    protected virtual void OnBackgroundMaskCreated(BitmapPairPayload payload)
    {
        BindIfReady();
    }

    protected void ModifySettings(Action<ImageSettings> action)
    {
        // The action edits a deep clone, not the instance the service returned, so that instance
        // stays as it was and the change takes effect only through Store.
        var generatorCacheKey = imageSettingsService.Get().DeepClone();
        action(generatorCacheKey);
        imageSettingsService.Store(generatorCacheKey);
    }

    protected void BindIfReady()
    {
        var boardImage = artBoardImageStorage.Get();
        // A null art board image, or a missing source or mask, skips binding entirely.
        if (boardImage?.Source != null && boardImage?.Mask != null)
        {
            DataBind(imageSettingsService.Get());
        }
    }

    protected virtual void OnSettingsChanged(ImageSettingsPairPayload payload)
    {
        DataBind(payload.GetNew());
    }

    protected abstract void DataBind(ImageSettings generatorCacheKey);

    [RelayCommand]
    protected virtual void ViewLoaded()
    {
    }

    [RelayCommand]
    protected virtual void ViewUnloaded()
    {
    }
}
