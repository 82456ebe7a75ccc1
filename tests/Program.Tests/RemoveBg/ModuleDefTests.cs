using System;
using System.IO;
using Telranix.SolneVo.PhotoStudio;
using Xunit;

namespace Program.Tests.RemoveBg
{
    // The module.def shipped beside the module, as ModuleDefinition reads it from Modules/RemoveBg/.
    public class ModuleDefTests
    {
        [Fact]
        public void TheShippedDescriptorReadsAndNamesItsFiles()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Modules", "RemoveBg", ModDef.ModDefFileName);

            Assert.True(ModDef.TryParse(file, out var modDef));

            Assert.False(string.IsNullOrEmpty(modDef.Id));
            Assert.NotEqual("Unnamed", modDef.GetDisplayName());
            // ModuleDefinition combines all three with the folder; a missing entry throws there.
            Assert.True(File.Exists(Path.Combine(modDef.RootFolder, modDef.Icon)));
            Assert.True(File.Exists(Path.Combine(modDef.RootFolder, modDef.Preview)));
            Assert.NotNull(modDef.Video);
        }
    }
}
