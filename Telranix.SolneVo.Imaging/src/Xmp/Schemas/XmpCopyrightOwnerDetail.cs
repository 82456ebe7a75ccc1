using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    [XmpAttribute(Namespace = "plus")]
    public class XmpCopyrightOwnerDetail : XmpStructure
    {
        private XmpProperName copyrightOwnerName;

        private XmpText copyrightOwnerId;

        public XmpCopyrightOwnerDetail()
            : base()
        {
        }

        /// <summary>
        /// Passes the metadata unchanged to the XmpStructure constructor.
        /// </summary>
        public XmpCopyrightOwnerDetail(BitmapMetadata metadata)
            : base(metadata)
        {
        }

        public XmpProperName CopyrightOwnerName
        {
            get { return this.copyrightOwnerName; }
            set { this.copyrightOwnerName = value; }
        }

        public XmpText CopyrightOwnerID
        {
            get { return this.copyrightOwnerId; }
            set { this.copyrightOwnerId = value; }
        }
    }
}
