/*
 * Tests cover what the in-memory storage does when given null, what the JSON storage does on a
 * first run, and whether a stored background comes back as its concrete type. Each instance uses a
 * unique temporary folder that Dispose deletes. JsonStorage hands out a new storage on every call,
 * so a value read back has gone through the file and not through a kept object.
 */
using System;
using System.IO;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Xunit;

namespace Program.Tests.RemoveBg
{
    // The module's settings storages: in memory for the open image's settings, JSON files in the
    // user's folder (through FileService) for what is kept between runs, such as recent colours.
    public class SettingsStorageTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "removebg-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// FileService and the storage are both pointed at the same RemoveBg subfolder.
        /// </summary>
        private JsonFileSettingsStorage<T> JsonStorage<T>()
        {
            // The settings folder does not exist yet, as on a first run.
            var folder = Path.Combine(_folder, "RemoveBg");
            return new JsonFileSettingsStorage<T>(new FileService(new FileServiceSettings { Path = folder }),
                new FileStorageSettings { DerectoryPath = folder });
        }

        [Fact]
        public void StoringNothingInMemoryBringsBackTheDefaults()
        {
            // The undo service's reset stores null and reads the defaults back.
            var storage = new InMemorySettingsStorage<SelectionSettings>();
            var settings = new SelectionSettings { Type = SelectionType.Foreground, BrushSize = 12 };
            storage.Store(settings);
            Assert.Same(settings, storage.Get());

            // Storing null clears the stored object, so the next Get returns defaults: Edge
            // selection, brush size 64.
            storage.Store(null);

            Assert.Equal(SelectionType.Edge, storage.Get().Type);
            Assert.Equal(64, storage.Get().BrushSize);
        }

        [Fact]
        public void AMissingFileGivesTheDefaultsAndWritesThem()
        {
            var settings = JsonStorage<SelectionSettings>().Get();

            Assert.Equal(64, settings.BrushSize);
            // Reading with no file writes the defaults out, named after the type in lower case,
            // here selectionsettings.json for SelectionSettings.
            Assert.True(File.Exists(Path.Combine(_folder, "RemoveBg", "selectionsettings.json")));
        }

        [Fact]
        public void ABackgroundReadsBackAsTheKindItWasStoredAs()
        {
            // The value is stored through the interface type, so the file itself must record which
            // concrete kind it holds.
            JsonStorage<IBackgroundSettings>().Store(new BackgroundImageSettings
            {
                ImagePath = "mine.jpg",
                TemperaturePercent = -20,
                ScalePercent = 150,
                Rotate = ImageRotate.Rotate90,
                Type = BackgroundImageType.UserDefinedImage
            });

            // A second storage instance reads the file; IsType fails if the object comes back as
            // any other kind.
            var background = Assert.IsType<BackgroundImageSettings>(JsonStorage<IBackgroundSettings>().Get());

            Assert.Equal("mine.jpg", background.ImagePath);
            Assert.Equal(-20, background.TemperaturePercent);
            Assert.Equal(150, background.ScalePercent);
            Assert.Equal(ImageRotate.Rotate90, background.Rotate);
            Assert.Equal(BackgroundImageType.UserDefinedImage, background.Type);
        }
    }
}
