using Newtonsoft.Json;
using Telranix.SolneVo.DesignSurface;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public partial class JsonFileSettingsStorage<TSettings>
    {
        /// <summary>
        /// Writes the type of each object, so an IBackgroundSettings value reads back as the
        /// settings class it was stored as.
        /// </summary>
        private static JsonSerializerSettings GetSerializationSettings()
        {
            return SerializationUtils.GetSerializationSettings();
        }
    }
}
