using System;
using System.Collections.Generic;
using Prism.Regions;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Xunit;

namespace Program.Tests.Photomontage
{
    // The montage pane: two top tabs (templates, more items), shown as grouped radio buttons bound
    // to IsTemplateAiTabSelected and IsMoreItemsTabSelected; each shows its view in the top-tabs
    // region. Checking one radio button unchecks the other, which sets its flag to false.
    public class PaneViewModelTests
    {
        private sealed class RecordingRegionManager : IRegionManager
        {
            public readonly List<string> Requests = new List<string>();

            public IRegionCollection Regions => null;
            public IRegionManager CreateRegionManager() => this;
            public IRegionManager AddToRegion(string regionName, object view) => this;
            public IRegionManager AddToRegion(string regionName, string targetName) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, string targetName) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate) => this;
            public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, Uri source) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, string source) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, Uri target, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
        }

        private sealed class ViewService : IViewService
        {
            public event ViewChangedEventHandler ActiveViewChanged;
            public event ViewChangedEventHandler ActiveViewChanging;
            public event ViewEventHandler ViewClosed;
            public event ViewEventHandler ViewOpened;
            public void CloseView(IView view, bool closeDocument) { }
            public void OpenView(IView view) { }
            public IView ActiveView { get; set; }
            public IView ActiveView2 { get; set; }
            public IViewCollection Views => null;

            public void RaiseActiveViewChanged() => ActiveViewChanged?.Invoke(this, new ViewChangedEventArgs(null, null));
        }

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
