using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Xunit;
using RecordingRegionManager = Program.Tests.Edit.PaneViewModelTests.RecordingRegionManager;
using ViewService = Program.Tests.Edit.PaneViewModelTests.ViewService;

namespace Program.Tests.Photomontage
{
    // The montage pane: two top tabs (templates, more items), shown as grouped radio buttons bound
    // to IsTemplateAiTabSelected and IsMoreItemsTabSelected; each shows its view in the top-tabs
    // region. Checking one radio button unchecks the other, which sets its flag to false. The
    // region and view fakes are the Edit pane tests'.
    public class PaneViewModelTests
    {
        [Fact]
        public void UncheckedTabNavigatesNowhereSoANewViewEndsOnTemplates()
        {
            var regions = new RecordingRegionManager();
            var views = new ViewService();
            var pane = new PaneViewModel(views, regions);

            // The user picks the more-items tab; the radio group unchecks the templates tab.
            pane.IsMoreItemsTabSelected = true;
            pane.IsTemplateAiTabSelected = false;
            // A new document brings back the templates tab; the radio group unchecks more items.
            views.RaiseActiveViewChanged();
            pane.IsMoreItemsTabSelected = false;

            Assert.Equal(new[] { "TopTabsContentRegion/MoreItemsView", "TopTabsContentRegion/TemplatesAiView" }, regions.Requests);
        }
    }
}
