/*
 * Holds a thumbnail's format, height, width and image text as an XmpStructure under the prefix
 * "xmpGImg". An instance is built empty or from a BitmapMetadata block passed to the base
 * constructor.
 */
namespace Telranix.SolneVo.Imaging.Xmp
{
	using System.Windows.Media.Imaging;

	[XmpAttribute(Namespace = "xmpGImg")]
	public class XmpThumbnail : XmpStructure
	{
        private XmpClosedChoiceOfText format;
        private XmpInteger height;
        private XmpInteger width;
        private XmpText imageField;

        public XmpThumbnail()
		{
		}

		public XmpThumbnail(BitmapMetadata metadata)
			: base(metadata)
		{
		}

		/// <summary>
		/// Each property repeats the class namespace in its own XmpAttribute and gives a lower-case
		/// PropertyId.
		/// </summary>
		[XmpAttribute(Namespace = "xmpGImg", PropertyId = "format")]
		public XmpClosedChoiceOfText Format
        {
            get { return format; }
            set { format = value; }
        }

		[XmpAttribute(Namespace = "xmpGImg", PropertyId = "height")]
		public XmpInteger Height
        {
            get { return height; }
            set { height = value; }
        }

		[XmpAttribute(Namespace = "xmpGImg", PropertyId = "width")]
		public XmpInteger Width
        {
            get { return width; }
            set { width = value; }
        }

		/// <summary>
		/// The image is held as XmpText, and this is the only one of the four properties with a
		/// lower-case name.
		/// </summary>
		[XmpAttribute(Namespace = "xmpGImg", PropertyId = "image")]
		public XmpText image
        {
            get { return imageField; }
            set { imageField = value; }
        }
	}
}
