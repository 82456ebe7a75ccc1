/*
 * Base for a module's designer service. It builds its designer context through an overridable
 * factory and wraps that context in a tool context. On disposal, it removes every tool bound to
 * that tool context from the tool manager. Subclasses supply document creation from a file name or
 * from a bitmap with thumbnail and metadata.
 */
using System;
using System.Linq;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;

namespace Telranix.SolneVo.PhotoStudio;

public abstract class DesignerServiceBase : IDesignerService, IDisposable
{
    private readonly IDesignerContext _designerContext;

    protected readonly ToolContext _toolContext;

    public DesignerServiceBase(IServiceProvider serviceProvider)
    {
        // CreateDesignerContext is virtual and called from the constructor, so an override runs
        // before the derived constructor body and must not rely on derived fields.
        _designerContext = CreateDesignerContext(serviceProvider);
        _toolContext = new ToolContext(DesignerContext);
    }

    protected virtual IDesignerContext CreateDesignerContext(IServiceProvider serviceProvider)
    {
        return new DesignerContextBase(serviceProvider);
    }

    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only the explicit Dispose path does any work.
        if (!disposing) return;

        if (ToolManager != null)
        {
            // Prevent use by the tools

            ToolManager.IsShuttingDown = true;

            // Destroy any left-over UIElements on adorners
            foreach (var tool in ToolManager.Tools.Where(b => b.ToolContext == _toolContext).ToList())
            {
                ToolManager.Remove(tool);
            }

            // The flag is reset so the tool manager keeps working for other designer services
            // after this one is torn down.
            ToolManager.IsShuttingDown = false;
        }
    }

    #endregion

    #region Public methods

    public void ForceGC()
    {
        // Kick-off garbage collection on retrieved Documents
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect(); // Second pass to collect things which are invalidated by finalizers
        GC.WaitForPendingFinalizers();
    }

    public abstract IDocument CreateDocumentWithFileName(string fileName, bool copy);
    public abstract IDocument CreateDocumentWithImage(System.Windows.Media.Imaging.BitmapSource source, System.Windows.Media.Imaging.BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata);

    #endregion

    #region Properties

    public IDesignerContext DesignerContext => _designerContext;
    /// <summary>
    /// This is read through DesignerContext on each access, so a subclass context that returns a
    /// different ToolManager is honored.
    /// </summary>
    public ToolManager ToolManager => DesignerContext.ToolManager;

    #endregion
}
