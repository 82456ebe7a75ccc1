/*
 * Holds an image supplier's name and ID in a "plus" namespace XMP structure, with one typed field
 * per property, both null until assigned.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    [XmpAttribute(Namespace = "plus")]
    public class XmpImageSupplierDetail : XmpStructure
    {
        /// <summary>
        /// The name uses XmpProperName while the ID below uses plain XmpText, so the two carry
        /// different value types.
        /// </summary>
        private XmpProperName imageSupplierName;

        private XmpText imageSupplierId;

        public XmpImageSupplierDetail()
            : base()
        {
        }

        public XmpImageSupplierDetail(BitmapMetadata metadata)
            : base(metadata)
        {
        }

        public XmpProperName ImageSupplierName
        {
            get { return this.imageSupplierName; }
            set { this.imageSupplierName = value; }
        }

        public XmpText ImageSupplierID
        {
            get { return this.imageSupplierId; }
            set { this.imageSupplierId = value; }
        }
    }
}
