/*
 * Renders a vector metafile node through a SharpVectors SvgViewbox, taking the SVG text from the
 * virtual SvgSource. Subclasses such as the embedded variant only change where that text is read
 * from. The node also carries five optional Color brushes that default to null.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.IO.Packaging;
using SharpVectors.Converters;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class MetafileDocumentNode : MediaDocumentNode
    {
        public bool IsCustom { get; set; }


        public MetafileDocumentNode() : base()
        {

        }

        internal override UIElement ApplyProperties(UIElement element)
        {
            return base.ApplyProperties(element);
        }

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            SvgViewbox metafile = new SvgViewbox();
            // SvgSource runs on every conversion, so the file or package is read again each time.
            metafile.SvgSource = SvgSource();
            metafile.Stretch = Stretch.Fill;

            return ApplyProperties(metafile);
        }

        [DefaultValue((string)(null))]
        public Brush Color1 { get; set; }
        [DefaultValue((string)(null))]
        public Brush Color2 { get; set; }
        [DefaultValue((string)(null))]
        public Brush Color3 { get; set; }
        [DefaultValue((string)(null))]
        public Brush Color4 { get; set; }
        [DefaultValue((string)(null))]
        public Brush Color5 { get; set; }

        public virtual string SvgSource()
        {
            // Path is resolved against the metafile search paths, not the template paths used by
            // the embedded nodes.
            var fullfilepath = DataItem.GetFullPath(this.Path, MetafileDataItem.SearchPaths);
            try
            {
                return File.ReadAllText(fullfilepath);
            }
            catch
            {
                // Any read failure, including a missing file, yields null instead of an exception.
                return null;
            }
        }
    }
}
