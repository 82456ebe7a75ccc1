/*
 * Describes an image kept inside a package file and addressed by a Path of the form
 * "package:part". It renders the image as a filled Rectangle that is handed to the document
 * loader. The properties split Path at its first colon and resolve the package through the
 * template search paths.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{
    public class EmbeddedImageDocumentNode : MemoryImageDocumentNode
    {
        public string PackageFileName
        {
            // Example: "a.pkg:img/b.png" gives "a.pkg"; with no colon IndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            get { return this.Path.Substring(0, this.Path.IndexOf(':')); }
        }
        public string PackageFullName
        {
            get { return DataItem.GetFullPath(this.PackageFileName, TemplateDataItem.SearchPaths); }
        }

        public string PartFileName
        {
            // Example: "a.pkg:img/b.png" gives "img/b.png", which CreatePartUri turns into
            // "/img/b.png"; with no colon the whole Path is returned.
            get { return this.Path.Substring(this.Path.IndexOf(':') + 1); }
        }
        public Uri PartUri
        {
            get { return PackUriHelper.CreatePartUri(new Uri(this.PartFileName, UriKind.Relative)); }
        }

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            Rectangle rectangle = new Rectangle();
            rectangle.Stretch = Stretch.Fill;

            if (loader != null)
            {
                // The loader gets the whole combined Path, not the split parts.
                loader.AddImage(rectangle, this.Path);
            }
            return ApplyProperties(rectangle);
        }

        public EmbeddedImageDocumentNode()
        {

        }

    }
}
