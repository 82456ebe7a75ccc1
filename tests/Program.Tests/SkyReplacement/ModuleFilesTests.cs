using System;
using System.IO;
using System.Linq;
using Telranix.SolneVo.PhotoStudio;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties;
using Xunit;

namespace Program.Tests.Sky
{
    // What the module ships in Modules/SkyReplacement/: its module.def, and the built-in skies the
    // sky library reads from Assets/Skies/<priority>_<group>/.
    public class ModuleFilesTests
    {
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Modules", "SkyReplacement");

        [Fact]
        public void TheShippedDescriptorReadsAndNamesItsFiles()
        {
            Assert.True(ModDef.TryParse(Path.Combine(Root, ModDef.ModDefFileName), out var modDef));

            Assert.False(string.IsNullOrEmpty(modDef.Id));
            Assert.NotEqual("Unnamed", modDef.GetDisplayName());
            // ModuleDefinition combines all three with the folder; a missing entry throws there.
            Assert.True(File.Exists(Path.Combine(modDef.RootFolder, modDef.Icon)));
            Assert.True(File.Exists(Path.Combine(modDef.RootFolder, modDef.Preview)));
            Assert.NotNull(modDef.Video);
        }

        [Fact]
        public void EveryBuiltInGroupHasItsNameAndTheBlueGroupASky()
        {
            // The data source names a group by the string Category_Skies_<folder name without its
            // priority>, and new sky settings start on the first sky of the Blue group: without
            // one, SkySettings cannot be made and no photo opens in the module.
            var groups = Directory.GetDirectories(Path.Combine(Root, "Assets", "Skies"))
                .Select(d => (Folder: d, Name: StringTable.ResourceManager.GetString("Category_Skies_" + Path.GetFileName(d).Split('_', 2).Last())))
                .ToList();

            Assert.All(groups, g => Assert.False(string.IsNullOrEmpty(g.Name), g.Folder));
            Assert.Contains(groups, g => g.Name == StringTable.Category_Skies_Blue && Directory.GetFiles(g.Folder, "*.jpg").Length > 0);
        }
    }
}
