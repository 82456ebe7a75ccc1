/*
 * Designer context contract: a service provider that also exposes the command service, tool
 * manager, snapping engine and active scene view.
 */
using Telranix.SolneVo.Documents.Commands;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using System;
namespace Telranix.SolneVo.DesignSurface
{
    public interface IDesignerContext : IServiceProvider
    {
        ICommandService CommandService { get; }
        ToolManager ToolManager { get; }
        ISnappingEngine SnappingEngine { get; }
        SceneView ActiveView { get; }
    }
}
