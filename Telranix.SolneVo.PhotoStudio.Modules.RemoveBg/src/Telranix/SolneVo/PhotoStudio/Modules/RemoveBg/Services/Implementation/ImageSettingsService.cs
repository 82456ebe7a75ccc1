/*
 * Reads and writes image settings through a storage, and publishes an ImageSettingsEvent carrying
 * both the old and the new settings whenever the stored value really changes. Changes are detected
 * by deep structural equality, so storing an equal copy causes no event.
 */
using DeepEqual.Syntax;
using Prism.Events;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class ImageSettingsService : IImageSettingsService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsStorage<ImageSettings> _imageSettingsStorage;

        public ImageSettingsService(IEventAggregator eventAggregator, ISettingsStorage<ImageSettings> imageSettingsStorage)
        {
            _eventAggregator = eventAggregator;
            _imageSettingsStorage = imageSettingsStorage;
        }

        public ImageSettings Get()
        {
            return _imageSettingsStorage.Get();
        }

        public void Store(ImageSettings settings)
        {
            // The previous value is captured before storing, so the event can carry both states.
            var oldSettinsg = Get();
            
            // A structurally identical value is a no-op: nothing is stored and no listener is
            // notified.
            if (settings.IsDeepEqual(oldSettinsg))
            {
                return;
            }

            _imageSettingsStorage.Store(settings);
            
            var settingsEvent = _eventAggregator.GetEvent<ImageSettingsEvent>();
            var payload = new ImageSettingsPairPayload();
            payload.SetOld(oldSettinsg);
            payload.SetNew(settings);
            settingsEvent.Publish(payload);
        }

        public ImageSettings SetDefault()
        {
            var old = Get();
            // The storage replaces its value with a new default; the event fires only if that
            // default differs from what was there.
            var defaultSettings = _imageSettingsStorage.SetDefault();
            if (!defaultSettings.IsDeepEqual(old))
            {
                var settingsEvent = _eventAggregator.GetEvent<ImageSettingsEvent>();
                var payload = new ImageSettingsPairPayload();
                payload.SetOld(old);
                payload.SetNew(defaultSettings);
                settingsEvent.Publish(payload);
            }
            return defaultSettings;
        }
    }
}
