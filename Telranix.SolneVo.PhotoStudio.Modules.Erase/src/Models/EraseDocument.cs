using System.Windows.Media.Imaging;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    /// <summary>
    /// Document that opens the erase view. It has no render settings: its edits are image changes
    /// recorded as undo units. Source and thumbnail are passed on to the first view's view model.
    /// </summary>
    public class EraseDocument : PhotoStudioDocument
    {
        private BitmapSource _source;
        private BitmapSource _thumbnail;

        public EraseDocument(IDesignerContext designerContext, string fileName)
            : base(designerContext, fileName)
        {
        }

        public EraseDocument(IDesignerContext designerContext, BitmapSource source, BitmapSource thumb, string fileName)
            : base(designerContext, fileName)
        {
            _source = source;
            _thumbnail = thumb;
        }

        public override IDocumentView CreateDefaultView()
        {
            // The bitmaps are handed over once; a later view loads the image from Path.
            var view = new EraseView(new EraseViewModel(this, _source, _thumbnail));
            _source = null;
            _thumbnail = null;
            return view;
        }
    }
}
