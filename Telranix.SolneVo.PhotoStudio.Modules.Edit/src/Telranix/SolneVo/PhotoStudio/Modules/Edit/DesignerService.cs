/*
 * Supplies the edit designer: it adds pan, crop and tilt-shift tools to the inherited tool manager
 * and builds EditDocument instances, either from a file name or from images already in memory,
 * each bound to the base DesignerContext with Path set to the given file name.
 */
using System;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using EditViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit
{
    public class DesignerService: DesignerServiceBase
    {
        #region Member Functions

        /// <inheritdoc />
        public DesignerService( IServiceProvider serviceProvider ) : base( serviceProvider )
        {
            // All three tools are built over the same _toolContext inherited from the base class.
            ToolManager.Add( new PanTool( _toolContext ) );
            ToolManager.Add( new CropTool( _toolContext ) );
            ToolManager.Add( new TiltShiftTool( _toolContext ) );
        }

        public override IDocument CreateDocumentWithFileName( string fileName , bool copy )
        {
            var document = new EditDocument( DesignerContext , fileName );
            document.Path = fileName;
            return document;
        }

        public override IDocument CreateDocumentWithImage( System.Windows.Media.Imaging.BitmapSource source, System.Windows.Media.Imaging.BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata )
        {
            // Metadata is not a constructor argument here, so it is assigned afterwards along with
            // Path.
            var document=new EditDocument( DesignerContext, source, thumb, fileName);
            document.CompatibleBitmapMetadata = metadata;
            document.Path = fileName;
            return document;
        }

        #endregion
    }
}
