/*
 * Supplies the erase module's designer service: the constructor registers four tools built on the
 * shared tool context, and both factory methods return an EraseDocument whose Path is the given
 * file name.
 */
using System;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase;

public class DesignerService : DesignerServiceBase
{
    public DesignerService(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
        // Each tool gets the same _toolContext, and the tools are added in this order.
        ToolManager.Add(new DummyTool(_toolContext));
        ToolManager.Add(new CloneStampTool(_toolContext));
        ToolManager.Add(new PatchTool(_toolContext));
        ToolManager.Add(new BrushSelectionTool(_toolContext));
    }

    public override IDocument CreateDocumentWithFileName(string fileName, bool copy)
    {
        return new EraseDocument(DesignerContext, fileName)
        {
            Path = fileName
        };
    }

    public override IDocument CreateDocumentWithImage(BitmapSource source, BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata)
    {
        // Metadata and Path are set by the initializer after the constructor has run.
        return new EraseDocument(DesignerContext, source, thumb, fileName)
        {
            CompatibleBitmapMetadata = metadata,
            Path = fileName
        };
    }
}
