using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// This is a plus-namespace structure built in the same way as XmpLicenseeDetail; its two
	/// fields hold end-user details.
	/// </summary>
	[XmpAttribute(Namespace = "plus")]
	public class XmpEndUserDetail : XmpStructure
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public XmpEndUserDetail() { }

		/// <summary>
		/// Constructor that initializes the value of the attributes.
		/// </summary>
		/// <param name="metadata">MetaData Block.</param>
		public XmpEndUserDetail(BitmapMetadata metadata)
			: base(metadata) { }

		public XmpProperName EndUserName { get; set; }
		public XmpText EndUserID { get; set; }
	}
}
