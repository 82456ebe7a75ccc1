/*
 * Builds the photomontage designer service on top of DesignerServiceBase. The constructor
 * registers a selection tool with the base tool manager. The base obtains its context through
 * CreateDesignerContext, which returns this module's DesignerContext. The two factory methods make
 * PhotomontageDocument instances, either from a file name or from an already decoded bitmap with
 * its thumbnail and metadata. Both pass the service's DesignerContext into the document and set
 * Path to the file name.
 */
using System;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools;

using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Lib based designer service.
    /// </summary>
    public class DesignerService : DesignerServiceBase
    {
        #region Constructor

        public DesignerService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            // _toolContext comes from the base class, whose constructor has already run here, so
            // the selection tool is in the tool manager from the moment the service exists.
            ToolManager.Add(new SelectionTool(_toolContext));
        }

        #endregion

        #region DesignSurfaceService implementation

        /// <summary>
        /// Create Document with fileName
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="copy">Copy parameter</param>
        /// <returns>Document Created</returns>
        public override IDocument CreateDocumentWithFileName(string fileName, bool copy)
        {
            // The object initializer runs after the constructor, so Path ends up equal to fileName
            // whatever the constructor set.
            return new PhotomontageDocument(DesignerContext, fileName)
            {
                Path = fileName
            };
        }

        /// <summary>
        /// Create document with image
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="thumb">Thumbnail</param>
        /// <param name="fileName">File Name</param>
        /// <param name="metadata">Metadata</param>
        /// <returns>Document created</returns>
        public override IDocument CreateDocumentWithImage(BitmapSource source, BitmapSource thumb, string fileName, CompatibleBitmapMetadata metadata)
        {
            // Metadata and Path are assigned by the initializer after construction, so the
            // document constructor itself does not see them.
            return new PhotomontageDocument(DesignerContext, source, thumb, fileName)
            {
                CompatibleBitmapMetadata = metadata,
                Path = fileName,
            };
        }
        #endregion

        #region DesignerServiceBase implementation

        /// <summary>
        /// Create designer context
        /// </summary>
        /// <param name="serviceProvider"></param>
        protected override IDesignerContext CreateDesignerContext(IServiceProvider serviceProvider)
        {
            // Each call builds a new DesignerContext, and with it a new snapping engine.
            return new DesignerContext(serviceProvider);
        }
        #endregion
    }
}
