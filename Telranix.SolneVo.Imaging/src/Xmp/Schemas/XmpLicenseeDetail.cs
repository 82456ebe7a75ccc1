using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// This is a structure in the plus namespace, not a top-level schema, so it derives from
	/// XmpStructure instead of implementing IXmpSchema.
	/// </summary>
	[XmpAttribute(Namespace = "plus")]
	public class XmpLicenseeDetail : XmpStructure
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public XmpLicenseeDetail() {}

		/// <summary>
		/// Constructor that initializes the value of the attributes.
		/// </summary>
		/// <param name="metadata">MetaData Block.</param>
		public XmpLicenseeDetail(BitmapMetadata metadata)
			: base(metadata) { }

		public XmpProperName LicenseeName { get; set; }
		public XmpText LicenseeID { get; set; }
	}
}
