/*
 * Creates sky-replacement documents for the designer, either from a file path or from an in-memory
 * bitmap with its thumbnail and metadata, and sets up the pan and trimap tools on the base class's
 * tool manager.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools;
using Licensing;
using System;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement;

public class DesignerService : DesignerServiceBase
{
	public DesignerService(IServiceProvider serviceProvider)
		: base(serviceProvider)
	{
		// Both tools are built on the same tool context inherited from the base class.
		base.ToolManager.Add(new PanTool(this._toolContext));
		base.ToolManager.Add(new TrimapTool(this._toolContext));
	}

	public override IDocument CreateDocumentWithFileName(string fileName, bool copy)
	{
		return new SkyReplacementDocument(base.DesignerContext, fileName)
		{
			Path = fileName
		};
	}

	/// <summary>
	/// Both factories set Path to the file name they are given.
	/// </summary>
	public override IDocument CreateDocumentWithImage(BitmapSource source, BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata)
	{
		return new SkyReplacementDocument(base.DesignerContext, source, thumb, fileName)
		{
			CompatibleBitmapMetadata = metadata,
			Path = fileName
		};
	}
}
