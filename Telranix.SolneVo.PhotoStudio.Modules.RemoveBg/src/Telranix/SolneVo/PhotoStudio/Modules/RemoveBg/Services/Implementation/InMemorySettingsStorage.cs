/*
 * Keeps one settings instance in memory and creates a default one lazily. Defaults come from the
 * type's parameterless constructor, via Activator.CreateInstance.
 */
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class InMemorySettingsStorage<TSettings> : ISettingsStorage<TSettings>
    {
        private TSettings _settings;
        public TSettings Get()
        {
            // Storing null makes the next Get build and keep a fresh default.
            if (_settings == null)
            {
                return SetDefault();
            }
            return _settings;
        }

        public void Store(TSettings settings)
        {
            _settings = settings;
        }

        public TSettings SetDefault()
        {
            _settings = Activator.CreateInstance<TSettings>();
            return _settings;
        }
    }
}
