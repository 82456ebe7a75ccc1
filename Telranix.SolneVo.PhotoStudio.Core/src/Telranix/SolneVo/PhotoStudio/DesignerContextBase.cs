/*
 * Resolves a fixed set of editor services from a service provider once, at construction, and
 * exposes them as typed properties. It also acts as a provider itself, forwarding any other lookup
 * to the wrapped one. A designer service builds one of these per instance and hands it to its tool
 * context, so tools reach commands, views, the tool manager, licensing, bug reporting and
 * telemetry through it.
 */
using System;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Analytics;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.Documents.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Services;

namespace Telranix.SolneVo.PhotoStudio;

/// <summary>
/// Context of the current working DesignerService instance
/// </summary>
public class DesignerContextBase : NotificationObject, IDesignerContext, IServiceProvider
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IBugReportService _serviceBugReport;
    private readonly ITelemetryService _telemetryService;
    private readonly ILicenseService _serviceLicense;
    private readonly ICommandService _serviceCommand;
    private readonly IViewService _serviceView;
    private readonly ToolManager _toolManager;

    /// <summary>
    /// Each lookup is an unchecked cast of GetService. A null result leaves the field null instead
    /// of failing here, while a registered object of another type throws InvalidCastException.
    /// Values are captured once, so services registered later are not seen by these properties.
    /// </summary>
    public DesignerContextBase(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _serviceCommand = (ICommandService)serviceProvider.GetService(typeof(ICommandService));
        _serviceView = (IViewService)serviceProvider.GetService(typeof(IViewService));
        _toolManager = (ToolManager)serviceProvider.GetService(typeof(ToolManager));
        _serviceLicense = (ILicenseService)serviceProvider.GetService(typeof(ILicenseService));
        _serviceBugReport = (IBugReportService)serviceProvider.GetService(typeof(IBugReportService));
        _telemetryService = (ITelemetryService)serviceProvider.GetService(typeof(ITelemetryService));
    }

    /// <summary>
    /// Forwards to the wrapped provider on every call, so unlike the cached properties it reflects
    /// the provider's current contents.
    /// </summary>
    public object GetService(Type serviceType)
    {
        return ServiceProvider.GetService(serviceType);
    }

    public IServiceProvider ServiceProvider => _serviceProvider;
    public IBugReportService BugReportService => _serviceBugReport;
    public ITelemetryService TelemetryService => _telemetryService;
    public ILicenseService LicenseService => _serviceLicense;
    public ICommandService CommandService => _serviceCommand;
    public IViewService ViewService => _serviceView;
    public ToolManager ToolManager => _toolManager;

    /// <summary>
    /// The cast throws if the active view is not a SceneView, and a null active view passes through
    /// as null.
    /// </summary>
    public SceneView ActiveView => (SceneView)ViewService.ActiveView;

    /// <summary>
    /// The base context supplies no snapping engine, so callers must handle null unless a subclass
    /// overrides this.
    /// </summary>
    public virtual ISnappingEngine SnappingEngine => null;
}
