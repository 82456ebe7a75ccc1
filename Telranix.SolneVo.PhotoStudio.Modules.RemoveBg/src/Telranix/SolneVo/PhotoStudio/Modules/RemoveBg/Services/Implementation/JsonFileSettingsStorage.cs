/*
 * Persists one settings object per settings type as a JSON file in the configured directory. When
 * the file cannot be read, Get falls back to a default instance, and that default is written back
 * to disk at once.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public partial class JsonFileSettingsStorage<TSettings> : ISettingsStorage<TSettings>
    {
        private readonly IFileService _fileService;
        private readonly FileStorageSettings _storageSettings;

        public JsonFileSettingsStorage(IFileService fileService, FileStorageSettings storageSettings)
        {
            _fileService = fileService;
            _storageSettings = storageSettings;
        }

        private string GetFilePath()
        {
            // The file is named after the lowercased type name, e.g. ImageSettings maps to
            // "imagesettings.json".
            return Path.Combine(_storageSettings.DerectoryPath, $"{typeof(TSettings).Name.ToLower()}.json");
        }

        public TSettings Get()
        {
            string filePath = GetFilePath();
            using (Stream fileStream = _fileService.Read(filePath))
            {
                // A null stream means no readable file; SetDefault then creates and saves a
                // default, so the next read finds the file.
                if (fileStream == null)
                {
                    return SetDefault();
                }

                using (var reader = new StreamReader(fileStream))
                {
                    return JsonConvert.DeserializeObject<TSettings>(reader.ReadToEnd(), GetSerializationSettings());
                }
            }
        }

        public void Store(TSettings settings)
        {
            string filePath = GetFilePath();
            string serializedData = JsonConvert.SerializeObject(settings, GetSerializationSettings());
            // The whole file is overwritten with the new JSON text.
            _fileService.WriteText(filePath, serializedData);
        }

        public TSettings SetDefault()
        {
            var settings = Activator.CreateInstance<TSettings>();
            Store(settings);
            return settings;
        }
    }
}
