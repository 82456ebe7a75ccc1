/*
 * Registers the shell's services and views with the Prism container, and adapts that container to
 * IServiceProvider. RegisterServices maps interfaces, and a few concrete types, to singletons, so
 * every resolve of a type shares one instance for the container's lifetime. RegisterViews links
 * the home and editor views to their view models under navigation names, and the simple dialog
 * under its dialog name. ContainerServiceProvider checks registration before it resolves.
 */
using System;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Analytics;
using Telranix.SolneVo.Core.Services;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Documents.Commands;
using Telranix.SolneVo.PhotoStudio.Controls.Dialogs;
using Telranix.SolneVo.PhotoStudio.Core.Constants;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Shell.Services;
using Telranix.SolneVo.PhotoStudio.Shell.ViewModels;
using Telranix.SolneVo.PhotoStudio.Shell.Views;
using Telranix.SolneVo.UserManagement;

namespace Telranix.SolneVo.PhotoStudio.Shell
{
    /// <summary>
    /// The services every part resolves from the container, and the shell's own views.
    /// </summary>
    public static class ShellRegistrations
    {
        public static void RegisterServices(IContainerRegistry registry)
        {
            // Code that asks for IServiceProvider gets the container-backed lookup defined below.
            registry.RegisterSingleton<IServiceProvider, ContainerServiceProvider>();
            registry.RegisterSingleton<IDialogService, ExtendedDialogService>();
            registry.RegisterSingleton<IFileDialogService, FileDialogService>();
            registry.RegisterSingleton<IInstallerService, InstallerService>();
            // Types registered without an interface can only be resolved by their concrete type.
            registry.RegisterSingleton<DualViewService>();
            registry.RegisterSingleton<UpdateService>();
            registry.RegisterSingleton<FeedbackService>();
            registry.RegisterSingleton<ICommandService, CommandService>();
            registry.RegisterSingleton<ToolManager>();
            registry.RegisterSingleton<IWinOsRegistryService, WinOsRegistryService>();
            registry.RegisterSingleton<IInstallationInstallerConfigService, InstallationInstallerConfigService>();
            registry.RegisterSingleton<IDocumentService, DocumentService>();
            // ViewService takes IDocumentService in its constructor, and both are singletons, so
            // the view service closes documents in the same document service the editor opens them
            // in.
            registry.RegisterSingleton<IViewService, ViewService>();
            registry.RegisterSingleton<ILicenseService, LicenseService>();
            registry.RegisterSingleton<ITryAndBuyService, TryAndBuyService>();
            registry.RegisterSingleton<ITelemetryService, TelemetryService>();
            registry.RegisterSingleton<IBugReportService, BugReportService>();
            registry.RegisterSingleton<IUserManagementService, UserManagementService>();
        }

        public static void RegisterViews(IContainerRegistry registry)
        {
            // A singleton, so the one instance the main window receives keeps its event
            // subscriptions for the whole run.
            registry.RegisterSingleton<MainWindowViewModel>();
            // Navigating a region to these names creates the view and ties it to the given view
            // model type.
            registry.RegisterForNavigation<HomeView, HomeViewModel>(ViewNames.HomeView);
            registry.RegisterForNavigation<EditorView, EditorViewModel>(ViewNames.EditorView);
            registry.RegisterDialog<SimpleDialog, SimpleDialogViewModel>(DialogNames.SimpleDialog);
        }
    }

    /// <summary>
    /// IServiceProvider over the container, as the designer contexts read their services: a type
    /// that is not registered gives null.
    /// </summary>
    public class ContainerServiceProvider : IServiceProvider
    {
        private readonly IContainerExtension _container;

        public ContainerServiceProvider(IContainerExtension container)
        {
            _container = container;
        }

        public object GetService(Type serviceType)
        {
            // Checking IsRegistered first keeps unregistered types away from Resolve, and the
            // caller gets null, as IServiceProvider callers expect.
            return _container.IsRegistered(serviceType) ? _container.Resolve(serviceType) : null;
        }
    }
}
