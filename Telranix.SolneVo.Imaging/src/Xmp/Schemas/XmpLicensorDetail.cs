/*
 * Holds a licensor's contact details as a "plus" namespace XMP structure: a name, an ID, postal
 * address parts, two telephone slots, an email and a web address. Each property passes straight
 * through to its private field, so values are not validated, and a setter stores the reference it
 * is given. Any field left unset stays null. Loading from or writing to BitmapMetadata is left to
 * the XmpStructure base.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    [XmpAttribute(Namespace = "plus")]
    public class XmpLicensorDetail : XmpStructure
    {
        private XmpProperName licensorName;

        private XmpText licensorId;

        /// <summary>
        /// The address is split across separate XmpText fields for street text, extra detail, city,
        /// region, postal code and country.
        /// </summary>
        private XmpText licensorAddress;

        private XmpText licensorAddressDetail;

        private XmpText licensorCity;

        private XmpText licensorRegion;

        private XmpText licensorPostalCode;

        private XmpText licensorCountry;
        /// <summary>
        /// Each telephone number is paired with a type field of type XmpUrl: slot 1 uses
        /// licensorTelephoneType1 with licensorTelephone1, and slot 2 pairs its two fields the same
        /// way.
        /// </summary>
        private XmpUrl licensorTelephoneType1;

        private XmpText licensorTelephone1;
        private XmpUrl licensorTelephoneType2;

        private XmpText licensorTelephone2;

        private XmpText licensorEmail;

        private XmpUrl licensorUrl;

        public XmpLicensorDetail()
            : base()
        {
        }

        /// <summary>
        /// Forwards the metadata to the XmpStructure constructor without touching any licensor
        /// field.
        /// </summary>
        public XmpLicensorDetail(BitmapMetadata metadata)
            : base(metadata)
        {
        }

        /// <summary>
        /// A null assigned here is kept as it is, like every other setter in this class.
        /// </summary>
        public XmpProperName LicensorName
        {
            get { return this.licensorName; }
            set { this.licensorName = value; }
        }

        public XmpText LicensorID
        {
            get { return this.licensorId; }
            set { this.licensorId = value; }
        }

        public XmpText LicensorAddress
        {
            get { return this.licensorAddress; }
            set { this.licensorAddress = value; }
        }

        public XmpText LicensorAddressDetail
        {
            get { return this.licensorAddressDetail; }
            set { this.licensorAddressDetail = value; }
        }

        public XmpText LicensorCity
        {
            get { return this.licensorCity; }
            set { this.licensorCity = value; }
        }

        public XmpText LicensorRegion
        {
            get { return this.licensorRegion; }
            set { this.licensorRegion = value; }
        }

        public XmpText LicensorPostalCode
        {
            get { return this.licensorPostalCode; }
            set { this.licensorPostalCode = value; }
        }

        public XmpText LicensorCountry
        {
            get { return this.licensorCountry; }
            set { this.licensorCountry = value; }
        }

        public XmpUrl LicensorTelephoneType1
        {
            get { return this.licensorTelephoneType1; }
            set { this.licensorTelephoneType1 = value; }
        }

        public XmpText LicensorTelephone1
        {
            get { return this.licensorTelephone1; }
            set { this.licensorTelephone1 = value; }
        }

        public XmpUrl LicensorTelephoneType2
        {
            get { return this.licensorTelephoneType2; }
            set { this.licensorTelephoneType2 = value; }
        }

        public XmpText LicensorTelephone2
        {
            get { return this.licensorTelephone2; }
            set { this.licensorTelephone2 = value; }
        }

        public XmpText LicensorEmail
        {
            get { return this.licensorEmail; }
            set { this.licensorEmail = value; }
        }

        /// <summary>
        /// The web address is typed XmpUrl, unlike the email, which is plain XmpText.
        /// </summary>
        public XmpUrl LicensorURL
        {
            get { return this.licensorUrl; }
            set { this.licensorUrl = value; }
        }
    }
}
