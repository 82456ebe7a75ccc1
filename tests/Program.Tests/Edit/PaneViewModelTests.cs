/*
 * PaneViewModel is built from fakes plus a real EventAggregator and ToolManager.
 * RecordingRegionManager records each navigation request as "region/target". ViewService lets a
 * test raise ActiveViewChanged on demand. The tests check that each tab selection navigates the
 * top-tabs region once and that a change of active view selects the Auto AI tab again. Comparing
 * the recorded lists also shows that building the pane makes no navigation request.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Regions;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Xunit;

namespace Program.Tests.Edit
{
    // The editor's pane: its three top tabs (Auto AI, crop, tools) each show their panel in the
    // top-tabs region; a new photo brings back the Auto AI tab.
    public class PaneViewModelTests
    {
        /// <summary>
        /// Every RequestNavigate overload records its request, so the list catches the call
        /// whichever overload the view model uses; the other members do nothing and return this.
        /// </summary>
        internal sealed class RecordingRegionManager : IRegionManager
        {
            public readonly List<string> Requests = new List<string>();

            public IRegionCollection Regions => null;
            public IRegionManager CreateRegionManager() => this;
            public IRegionManager AddToRegion(string regionName, object view) => this;
            public IRegionManager AddToRegion(string regionName, string targetName) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, string targetName) => this;
            public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate) => this;
            /// <summary>
            /// Each entry joins the region name, a slash and the target, for example
            /// "Edit_TopTabsContentRegion/Edit_CropView".
            /// </summary>
            public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, Uri source) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, string source) => Requests.Add(regionName + "/" + source);
            public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, Uri target, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
            public void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters) => Requests.Add(regionName + "/" + target);
        }

        /// <summary>
        /// Only ActiveViewChanged can be raised here, through RaiseActiveViewChanged; the other
        /// events are never fired and the methods do nothing.
        /// </summary>
        internal sealed class ViewService : IViewService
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

            /// <summary>
            /// Both views in the arguments are null; the pane still switches tabs, so its reaction
            /// does not depend on which view became active.
            /// </summary>
            public void RaiseActiveViewChanged() => ActiveViewChanged?.Invoke(this, new ViewChangedEventArgs(null, null));
        }

        [Fact]
        public void SelectingATabShowsItsPanelOnce()
        {
            var regions = new RecordingRegionManager();
            var pane = new PaneViewModel(regions, new EventAggregator(), new ViewService(), new ToolManager());

            pane.IsCropTabSelected = true;
            // Selecting the tab that is already selected records no second request.
            pane.IsCropTabSelected = true;
            pane.IsToolsTabSelected = true;
            // Clearing a tab's flag navigates nowhere.
            pane.IsCropTabSelected = false;

            // Exactly two entries: one for the crop tab and one for the tools tab.
            Assert.Equal(new[] { "Edit_TopTabsContentRegion/Edit_CropView", "Edit_TopTabsContentRegion/Edit_ToolsView" }, regions.Requests);
        }

        [Fact]
        public void ANewActiveViewBringsBackTheAutoAiTab()
        {
            var regions = new RecordingRegionManager();
            var views = new ViewService();
            var pane = new PaneViewModel(regions, new EventAggregator(), views, new ToolManager());

            // Raising the event sets the Auto AI flag, and that flag navigates once to the Auto AI
            // view.
            views.RaiseActiveViewChanged();

            Assert.True(pane.IsAutoAiTabSelected);
            // The list holds this one request only, so the constructor navigated nowhere.
            Assert.Equal(new[] { "Edit_TopTabsContentRegion/Edit_AutoAiView" }, regions.Requests);
        }
    }
}
