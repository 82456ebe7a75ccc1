/*
 * Stores an image creator's name and ID as typed XMP values in a structure marked with the "plus"
 * namespace, and both stay null until a caller sets them.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    [XmpAttribute(Namespace = "plus")]
    public class XmpImageCreatorDetail : XmpStructure
    {
        private XmpProperName imageCreatorName;

        private XmpText imageCreatorId;

        public XmpImageCreatorDetail()
            : base()
        {
        }

        /// <summary>
        /// Adds nothing beyond the XmpStructure constructor that receives the metadata.
        /// </summary>
        public XmpImageCreatorDetail(BitmapMetadata metadata)
            : base(metadata)
        {
        }

        public XmpProperName ImageCreatorName
        {
            get { return this.imageCreatorName; }
            set { this.imageCreatorName = value; }
        }

        public XmpText ImageCreatorID
        {
            get { return this.imageCreatorId; }
            set { this.imageCreatorId = value; }
        }
    }
}
