/*
 * Reads an SVG metafile stored as a part inside a package. It overrides the file-based SvgSource,
 * so the inherited ConvertToUIElement renders the packaged text. Path uses the same "package:part"
 * form as the embedded image node and is split at the first colon.
 */
using System;
using System.IO;
using System.IO.Packaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models
{

    public class EmbeddedMetafileDocumentNode : MetafileDocumentNode
    {
        public string PackageFileName
        {
            get { return this.Path.Substring(0, this.Path.IndexOf(':')); }
        }
        public string PackageFullName
        {
            get { return DataItem.GetFullPath(this.PackageFileName, TemplateDataItem.SearchPaths); }
        }

        public string PartFileName
        {
            get { return this.Path.Substring(this.Path.IndexOf(':') + 1); }
        }
        public Uri PartUri
        {
            get { return PackUriHelper.CreatePartUri(new Uri(this.PartFileName, UriKind.Relative)); }
        }


        public override string SvgSource()
        {
            // The package is opened read-only and disposed after each call; errors from opening
            // it, such as a missing package file, are not caught here and reach the caller, unlike
            // in the base SvgSource.
            using (Package package = Package.Open(this.PackageFullName, FileMode.Open, FileAccess.Read))
            {
                Uri partUri = this.PartUri;
                if (package.PartExists(partUri))
                {
                    using (Stream inStream = package.GetPart(partUri).GetStream())
                    using (StreamReader inReader = new StreamReader(inStream))
                    {
                        return inReader.ReadToEnd();
                    }
                }
            }
            // Reached only when the package has no part at PartUri, which leaves the viewbox
            // without a source.
            return null;
        }

        public EmbeddedMetafileDocumentNode() :base()
        {

        }

    }
}
