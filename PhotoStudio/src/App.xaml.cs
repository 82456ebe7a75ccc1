/*
 * Starts the shell in a fixed order. The container is created and published to ContainerLocator,
 * and then the shell's services and views are registered. Modules then register all their types
 * before any of them initializes. Unhandled UI exceptions are routed to the bug report service.
 * Finally the main window is resolved, bound to the region manager, shown, and navigated to the
 * home view.
 */
using System;
using System.Windows;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Core.Constants;
using Telranix.SolneVo.PhotoStudio.Shell.Views;

namespace Telranix.SolneVo.PhotoStudio.Shell
{
    /// <summary>
    /// Builds the container, registers the shell's services and the five modules, and shows the
    /// main window on the home view.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new UnityContainerExtension();
            // The container is published before any registration or resolve, so code that looks
            // services up through ContainerLocator finds this same container.
            ContainerLocator.SetContainerExtension(() => container);
            container.RegisterRequiredTypes();
            ShellRegistrations.RegisterServices(container);
            ShellRegistrations.RegisterViews(container);
            ModuleLoader.Load(container, ModuleLoader.CreateModules());

            var bugReportService = container.Resolve<IBugReportService>();
            DispatcherUnhandledException += (sender, args) =>
            {
                bugReportService.ReportBug(args.Exception);
                // Marking the exception handled keeps the application running after the report.
                args.Handled = true;
            };

            var window = container.Resolve<MainWindow>();
            // The region manager is attached before RequestNavigate so that the window's regions
            // can be found. A navigation error is reported rather than thrown.
            RegionManager.SetRegionManager(window, container.Resolve<IRegionManager>());
            MainWindow = window;
            window.Show();
            container.Resolve<IRegionManager>().RequestNavigate(RegionNames.MainWindowContent, ViewNames.HomeView, result =>
            {
                if (result.Error != null)
                    bugReportService.ReportBug(result.Error);
            });
        }
    }
}
