/*
 * Holds the values of a font structure under the XMP prefix "stFnt", as eight reference-typed
 * slots with get/set properties. An instance is built either empty or from a BitmapMetadata block
 * handed to the base XmpStructure constructor. The class adds no logic beyond storing values, and
 * each slot stays null until set.
 */
namespace Telranix.SolneVo.Imaging.Xmp
{
	using System.Windows.Media.Imaging;

	[XmpAttribute(Namespace = "stFnt")]
	public class XmpFont : XmpStructure
	{
        XmpSeq<XmpString> childFontFilesField;
        XmpBool compositeField;
        XmpText fontFaceField;
        XmpText fontFamilyField;
        XmpString fontFileNameField;
        XmpText fontNameField;
        XmpOpenChoiceOfText fontTypeField;
        XmpString versionStringField;

        public XmpFont()
		{
		}

		/// <summary>
		/// The block goes straight to the base constructor, and this class does nothing further
		/// with it.
		/// </summary>
		public XmpFont(BitmapMetadata metadata)
			: base(metadata)
		{
		}

        /// <summary>
        /// The property names are lower camel case, the same as the field names without the Field
        /// suffix.
        /// </summary>
        public XmpSeq<XmpString> childFontFiles
        {
            get { return childFontFilesField; }
            set { childFontFilesField = value; }
        }
        /// <summary>
        /// Composite is an XmpBool wrapper rather than a bool, so it can be null when it was never
        /// set.
        /// </summary>
        public XmpBool composite
        {
            get { return compositeField; }
            set { compositeField = value; }
        }
        public XmpText fontFace
        {
            get { return fontFaceField; }
            set { fontFaceField = value; }
        }
        public XmpText fontFamily
        {
            get { return fontFamilyField; }
            set { fontFamilyField = value; }
        }
        public XmpString fontFileName
        {
            get { return fontFileNameField; }
            set { fontFileNameField = value; }
        }
        public XmpText fontName
        {
            get { return fontNameField; }
            set { fontNameField = value; }
        }
        /// <summary>
        /// Of all these properties, only fontType is an open choice of text.
        /// </summary>
        public XmpOpenChoiceOfText fontType
        {
            get { return fontTypeField; }
            set { fontTypeField = value; }
        }
        public XmpString versionString
        {
            get { return versionStringField; }
            set { versionStringField = value; }
        }
	}
}
