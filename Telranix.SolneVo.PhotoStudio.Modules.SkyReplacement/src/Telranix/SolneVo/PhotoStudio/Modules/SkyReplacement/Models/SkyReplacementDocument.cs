/*
 * Provides the document type for sky replacement. It supplies Settings as its render settings and
 * builds the default view, handing the view model the source image and thumbnail given at
 * construction.
 */
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    public class SkyReplacementDocument : PhotoStudioDocument
    {
        private BitmapSource _source;
        private BitmapSource _thumbnail;
        private bool m_bHookDocumentEventForAnalysi;

        public SkyReplacementDocument(IDesignerContext designerContext, string fileName) : base(designerContext, fileName)
        {
        }

        public SkyReplacementDocument(IDesignerContext designerContext, BitmapSource source, BitmapSource thumb, string fileName) : base(designerContext, fileName)
        {
            _source = source;
            _thumbnail = thumb;
        }

        protected override RenderSettings CreateSettings()
        {
            return new Settings();
        }

        /// <summary>
        /// Casts the base settings to the Settings instance that CreateSettings supplies.
        /// </summary>
        public new Settings Settings => (Settings)base.Settings;

        public override IDocumentView CreateDefaultView()
        {
            var view = new SkyReplacementView(new SkyReplacementViewModel(this, _source, _thumbnail));
            // Drops both references after handing them to the view model, so any later view
            // receives null images, as does a document built with the file-name-only constructor.
            _source = null;
            _thumbnail = null;
            return view;
        }
    }
}
