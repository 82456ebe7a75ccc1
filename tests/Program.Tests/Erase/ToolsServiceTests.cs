using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using Xunit;

namespace Program.Tests.Erase
{
    // The erase panels pass the name of the tab they navigate to; only the AI, clone and patch tab
    // names switch the tool (those paths create WPF tools and cannot run here).
    public class ToolsServiceTests
    {
        [Fact]
        public void OtherTabNamesLeaveTheToolAlone()
        {
            var toolManager = new ToolManager();
            int changes = 0;
            toolManager.ActiveToolChanged += (s, e) => changes++;
            var service = new ToolsService(toolManager);

            service.Set("Erase_ToolsView");
            service.Set("   ");
            service.Set(null);
            // Last re-applies the last real name, the tools tab, which selects no tool.
            service.Last();

            Assert.Null(toolManager.ActiveTool);
            Assert.Equal(0, changes);
        }
    }
}
