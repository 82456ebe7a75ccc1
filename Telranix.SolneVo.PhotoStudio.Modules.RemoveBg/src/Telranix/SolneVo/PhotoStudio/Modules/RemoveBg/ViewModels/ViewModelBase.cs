/*
 * Keeps the module's view models in step with the shared image settings by calling the subclass's
 * DataBind whenever settings change or a background mask is created, and gives subclasses
 * UpdateSettings to write changes back.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Force.DeepCloner;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public abstract class ViewModelBase : BindableBase
    {
        protected readonly IImageSettingsService _imageSettingsService;
        private readonly IArtBoardImageStorage _artBoardImageStorage;

        protected abstract void DataBind(ImageSettings settings);

        public ViewModelBase(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage)
        {
            _imageSettingsService = imageSettingsService;
            _artBoardImageStorage = artBoardImageStorage;
            // Both handlers run on the UI thread, so DataBind implementations may set bound
            // properties directly.
            eventAggregator.GetEvent<ImageSettingsChangedEvent>().Subscribe(OnSettingsChanged, Prism.Events.ThreadOption.UIThread);
            eventAggregator.GetEvent<ImageBackgroundMaskCreatedEvent>().Subscribe(OnBackgroundMaskCreated, Prism.Events.ThreadOption.UIThread);
        }

        protected virtual void OnBackgroundMaskCreated(ImageBackgroundMaskCreatedPayload payload)
        {
            DataBind();
        }

        protected void UpdateSettings(Action<ImageSettings> update)
        {
            // The update works on a deep copy, so the object returned by Get is not changed until
            // Store receives the new one.
            var settings = _imageSettingsService.Get().DeepClone();
            update(settings);
            _imageSettingsService.Store(settings);
        }

        protected void DataBind()
        {
            var artboardImage = _artBoardImageStorage.Get();
            // Binding waits until the artboard has both a source image and a mask.
            if (artboardImage?.Source is null || artboardImage?.Mask is null)
            {
                return;
            }

            DataBind(_imageSettingsService.Get());
        }

        protected virtual void OnSettingsChanged(ImageSettingsChangedPayload settings)
        {
            // Unlike the parameterless DataBind, this path binds the new settings without checking
            // the artboard image.
            DataBind(settings.NewSettings);
        }
    }
}
