/*
 * Each test writes a JSON descriptor under ModDef.ModDefFileName into its own temporary folder,
 * parses it with ModDef.TryParse and checks the fields it reads and the text it picks for the
 * current UI culture. xUnit creates a new instance for every test, so the constructor gives each
 * test an empty folder and Dispose removes it. Dispose also restores the UI culture that was in
 * force at construction, because two tests set CurrentUICulture for the whole thread.
 */
using System;
using System.Globalization;
using System.IO;
using Telranix.SolneVo.PhotoStudio;
using Xunit;

namespace Program.Tests.Core
{
    // module.def beside a module: reading it and choosing the text for the UI language.
    public class ModDefTests : IDisposable
    {
        /// <summary>
        /// Name has English and French entries, but Description has English only, so a French UI
        /// must fall back to English for the description.
        /// </summary>
        private const string Erase = "{ \"Id\": \"erase\", \"Icon\": \"icon.png\", \"Preview\": \"preview.jpg\", \"Video\": \"intro.mp4\", \"Priority\": 2, " +
                                     "\"Name\": { \"en\": \"Erase\", \"fr\": \"Effacer\" }, \"Description\": { \"en\": \"Remove objects\" } }";

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so every instance gets a distinct
        /// folder name.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "moddef-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured when the instance is created, before any test switches the culture.
        /// </summary>
        private readonly CultureInfo _uiCulture = CultureInfo.CurrentUICulture;

        public ModDefTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Without this restore, a later test on the same thread would still run under fr-FR or
            // de-DE.
            CultureInfo.CurrentUICulture = _uiCulture;
            // The recursive delete also removes the descriptor that Write created.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Every call writes to the same file name and overwrites it, then returns the full path,
        /// which is the form TryParse takes.
        /// </summary>
        private string Write(string json)
        {
            var file = Path.Combine(_folder, ModDef.ModDefFileName);
            File.WriteAllText(file, json);
            return file;
        }

        [Fact]
        public void ReadsTheDescriptorAndRemembersItsFolder()
        {
            Assert.True(ModDef.TryParse(Write(Erase), out var modDef));

            Assert.Equal("erase", modDef.Id);
            Assert.Equal("icon.png", modDef.Icon);
            Assert.Equal(2, modDef.Priority);
            // RootFolder is the directory that holds the parsed file, not the file path itself.
            Assert.Equal(_folder, modDef.RootFolder);
        }

        [Fact]
        public void TextFollowsTheUiLanguageThenEnglish()
        {
            ModDef.TryParse(Write(Erase), out var modDef);

            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.Equal("Effacer", modDef.GetDisplayName());
            Assert.Equal("Remove objects", modDef.GetDisplayDescription());

            // There is no German entry, so the name falls back to the English "Erase".
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Equal("Erase", modDef.GetDisplayName());
        }

        [Fact]
        public void WithoutTheLanguageOrEnglishTheFixedTextIsShown()
        {
            // The only name is French and there is no Description key at all.
            ModDef.TryParse(Write("{ \"Id\": \"sky\", \"Name\": { \"fr\": \"Ciel\" } }"), out var modDef);
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");

            Assert.Equal("Unnamed", modDef.GetDisplayName());
            Assert.Equal("No Description", modDef.GetDisplayDescription());
        }

        [Fact]
        public void UnreadableDescriptorIsRefused()
        {
            // The truncated JSON gives false and a null result instead of an exception.
            Assert.False(ModDef.TryParse(Write("{ \"Id\": "), out var modDef));
            Assert.Null(modDef);
        }

        [Fact]
        public void MissingDescriptorIsRefused()
        {
            // The constructor creates only the folder, so this path points at a file that does not
            // exist.
            Assert.False(ModDef.TryParse(Path.Combine(_folder, ModDef.ModDefFileName), out var modDef));
            Assert.Null(modDef);
        }
    }
}
